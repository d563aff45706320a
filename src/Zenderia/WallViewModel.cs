/*
 * A wall element whose geometry, materials and end nodes live in the native plan and are read
 * through PlannerInterface on each access. Positions and lengths are converted to view units. It
 * keeps a 3D WallView and a 2D WallView2d, each created on first need for the current view mode
 * and afterwards only shown or hidden on mode changes. An optional Measurement label runs along
 * the preferred side, follows mesh changes once created and shows only in top orthogonal mode.
 * SetViewDirty marks the 3D view for one forced update on the next switch out of top orthogonal.
 */
using System;
using UnityEngine;
using Zenderia.Planner;

namespace Zenderia
{

    public class WallViewModel : PlanElementMeshViewModel
    {

		/// <summary>
		/// Names a face of the wall. preferredSide picks the face used for length and measurements.
		/// </summary>
		public enum Side { Left, Right, Middle }

        public WallViewModel(IntPtr nativeReference, PlanViewModel planViewModel) : base(nativeReference, planViewModel)
        {
        }

        /// <summary>
        /// Based on the selected view mode either an real 3d object or a 2d representation exits at all times
        /// By the default this is the 3d representation.
        /// </summary>
        public WallView viewObject { get; private set; }

        /// <summary>
        /// The mesh is first set up with null, and EnsureView calls InitMesh again with the wall
        /// tree right after.
        /// </summary>
        ViewBase CreateViewObject(PlanView planView, Transform parent = null, bool visible = true, bool interactive = true)
        {
            var go = new GameObject();
            go.transform.SetParent(parent, false);
            viewObject = go.AddComponent<WallView>();
            viewObject.SetViewModel(this);
            viewObject.InitMesh(null);

            return viewObject;
        }

        /// <summary>
        /// Based on the selected view mode either an real 3d object or a 2d representation exits at all times
        /// By the default this is the 3d representation.
        /// </summary>
        public WallView2d view2d { get; private set; }

        #region properties

        /// <summary>
        /// The corners are read from native on each call and converted to view space.
        /// UpdateMeasurements pairs the from and to corners of one face.
        /// </summary>
        public Vector2 cornerFromLeft
        {
            get
            {
                Vector2 leftCorner;
                PlannerInterface.getWallCornerFromLeft(this.nativeReference, out leftCorner);
                VectorExtension.PositionModelToView(ref leftCorner);
                return leftCorner;
            }
        }
        public Vector2 cornerFromRight
        {
            get
            {
                Vector2 rightCorner;
                PlannerInterface.getWallCornerFromRight(this.nativeReference, out rightCorner);
                VectorExtension.PositionModelToView(ref rightCorner);
                return rightCorner;
            }
        }
        public Vector2 cornerToLeft
        {
            get
            {
                Vector2 leftCorner;
                PlannerInterface.getWallCornerToLeft(this.nativeReference, out leftCorner);
                VectorExtension.PositionModelToView(ref leftCorner);
                return leftCorner;
            }
        }
        public Vector2 cornerToRight
        {
            get
            {
                Vector2 rightCorner;
                PlannerInterface.getWallCornerToRight(this.nativeReference, out rightCorner);
                VectorExtension.PositionModelToView(ref rightCorner);
                return rightCorner;
            }
        }
        public NodeViewModel fromNode
        {
            get { return PlannerInterface.GetWallFrom(nativeReference); }
        }

        public NodeViewModel toNode
        {
            get { return PlannerInterface.GetWallTo(nativeReference); }
        }

        /// <summary>
        /// Scaled lengths: the native value times MODEL_TO_VIEW_FACTOR.
        /// </summary>
        public float height
        {
            get { return PlannerInterface.getWallHeight(this.nativeReference) * VectorExtension.MODEL_TO_VIEW_FACTOR; }
        }
        public float thickness
        {
            get { return PlannerInterface.getWallThickness(this.nativeReference) * VectorExtension.MODEL_TO_VIEW_FACTOR; }
        }
        /// <summary>
        /// The native angle is negated. Example: a native 0.5 rad reads as -0.5 here and about
        /// -28.6 in angleDeg.
        /// </summary>
        public float angleRad
        {
            get { return -PlannerInterface.getWallAngle(this.nativeReference); }
        }
        public float angleDeg
        {
            get { return -PlannerInterface.getWallAngle(this.nativeReference) * Mathf.Rad2Deg; }
        }
        /// <summary>
        /// Measured on the face that preferredSide names, then scaled.
        /// </summary>
        public float wallLength
        {
            get { return PlannerInterface.getWallLength(this.nativeReference, preferredSide) * VectorExtension.MODEL_TO_VIEW_FACTOR; }
        }
        public Side preferredSide
        {
            get { return PlannerInterface.getWallPreferredSide(this.nativeReference); }
        }

        public Vector2 center
        {
            get
            {
                Vector2 center;
                PlannerInterface.getWallCenter(this.nativeReference, out center);
                VectorExtension.PositionModelToView(ref center);
                return center;
            }
            // Writes through the general element position call after converting back to model
            // units.
            set
            {
                value.PositionViewToModel();
                PlannerInterface.setPlanElementPosition(this.nativeReference, value);
            }
        }
        #endregion properties

        /// <summary>
        /// The sections attached to this wall, as the native plan reports them.
        /// </summary>
        public WallSectionViewModel[] GetAttachedWallSections()
        {
            return PlannerInterface.GetWallAttachedPlanObjects(nativeReference);
        }

        /// <summary>
        /// Material data for each face is read from native on every access; nothing is cached here.
        /// </summary>
        public MaterialSourceType leftMaterialSourceType
        {
            get { return PlannerInterface.getWallLeftMaterialSourceType(nativeReference); }
        }
        public string leftMaterialCatalogItemId
        {
            get { return PlannerInterface.getWallLeftMaterialCatalogItemId(nativeReference); }
        }
        public string leftMaterialId
        {
            get { return PlannerInterface.getWallLeftMaterialId(nativeReference); }
        }
        public int leftMaterialRgbValue
        {
            get { return PlannerInterface.getWallLeftMaterialRgbValue(nativeReference); }
        }

        public MaterialSourceType rightMaterialSourceType
        {
            get { return PlannerInterface.getWallRightMaterialSourceType(nativeReference); }
        }
        public string rightMaterialCatalogItemId
        {
            get { return PlannerInterface.getWallRightMaterialCatalogItemId(nativeReference); }
        }
        public string rightMaterialId
        {
            get { return PlannerInterface.getWallRightMaterialId(nativeReference); }
        }
        public int rightMaterialRgbValue
        {
            get { return PlannerInterface.getWallRightMaterialRgbValue(nativeReference); }
        }

        #region Element creation
        /// <summary>
        /// Null until CreateMeasurements runs, which happens only when measurements are shown.
        /// </summary>
        public Measurement measurement { get; private set; }

        /// <summary>
        /// Builds only the view for the current mode; OnViewModeChanged makes the other one on the
        /// first switch. That handler is attached here and detached in Remove.
        /// </summary>
        public override void InitViews(IContext context)
        {
            if (context.viewMode == ViewMode.TopOrthogonal)
            {
                EnsureView2d(context);
            }
            else
            {
                EnsureView(context);
            }
            context.viewModeChanged += OnViewModeChanged;
        }

        /// <summary>
        /// Does nothing when the 3D view already exists, so repeated mode switches reuse it.
        /// Changed fires only when the view is created.
        /// </summary>
        void EnsureView(IContext context)
        {
            if (this.viewObject == null)
            {
                this.CreateViewObject(planViewModel.viewObject, planViewModel.viewObject.wallTree, true, context.editable);
                viewObject.InitMesh(planViewModel.viewObject.wallTree);
                Changed();
            }
        }

        /// <summary>
        /// The measurement is made before the 2D view is initialised, and only when the planner
        /// settings show measurements. Otherwise ShowMeasurementsChanged can create it later.
        /// </summary>
        void EnsureView2d(IContext context)
        {
            if (this.view2d == null)
            {
                this.CreateView2dObject(planViewModel.viewObject, planViewModel.viewObject.wallTree, true, context.editable);
                if (MainController.plannerSettings.showMeasurements)
                {
                    CreateMeasurements();
                    UpdateMeasurements();
                }
                view2d.Init(planViewModel.viewObject);
                view2d.InitMesh();
                Changed();
            }
        }

        /// <summary>
        /// Set by SetViewDirty and consumed on the next switch to a non-top mode, where it forces
        /// one update of the WallView.
        /// </summary>
        bool viewIsDirty = false;
        void OnViewModeChanged(IContext context)
        {
            bool active = true;
            if (context.viewMode == ViewMode.TopOrthogonal)
            {
                // In top mode the 3D view is hidden, not destroyed, so EnsureView reuses it on the
                // way back.
                if (this.viewObject != null)
                {
                    viewObject.visible = false;
                }
                if (active)
                {
                    EnsureView2d(context);
                    view2d.gameObject.SetActive(active);
                }

                if (measurement != null)
                {
                    // In top mode the label shows only when the setting allows it; in the other
                    // modes it is always hidden.
                    measurement.gameObject.SetActive(active && MainController.plannerSettings.showMeasurements);
                }
            }
            else
            {
                if (this.view2d != null)
                {
                    this.view2d.gameObject.SetActive(false);
                }
                // EnsureView makes the 3D view exist before visible is set.
                EnsureView(context);
                viewObject.visible = true;
                if (active && viewObject != null)
                {
                    if (viewIsDirty)
                    {
                        viewObject.ForceUpdate();
                        viewIsDirty = false;
                    }
                    viewObject.visible = true;
                }
                if (measurement != null)
                {
                    measurement.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The interactive argument becomes the 2D view's editable flag. The game object is
        /// parented with its local placement kept.
        /// </summary>
        void CreateView2dObject(PlanView planView, Transform parent = null, bool visible = true, bool interactive = true)
        {
            var go = new GameObject();
            go.transform.SetParent(parent, false);
            view2d = go.AddComponent<WallView2d>();
            view2d.Init(planView);
            view2d.SetViewModel(this);
            view2d.editable = interactive;
        }

        /// <summary>
        /// Builds the label once: meshChanged re-runs UpdateMeasurements, and the removed event
        /// calls the label's OnRemove. Each call parents the label again under the measurement GUI
        /// tree.
        /// </summary>
        public void CreateMeasurements()
        {
            if (measurement == null)
            {
                var prefab = Resources.Load<Measurement>(Measurement.MEASUREMENT_PREFAB_PATH);
                measurement = GameObject.Instantiate(prefab);
                meshChanged += UpdateMeasurements;
                removed += measurement.OnRemove;

                measurement.Init();
            }

            measurement.transform.SetParent(planViewModel.viewObject.measurementGuiTree.transform, false);
        }

        /// <summary>
        /// Does nothing without a label. The plan's ShowMeasurementsChanged creates the label first
        /// when showing.
        /// </summary>
        public void ShowMeasurements(bool showMeasurements)
        {
            if (measurement != null)
            {
                measurement.ShowMeasurementsChanged(showMeasurements);
                UpdateMeasurements();
            }
        }

        /// <summary>
        /// Requires measurement to exist. On the left face it runs from the from corner to the to
        /// corner. On any other preferred side, including Middle, it uses the right face from the
        /// to corner back to the from corner.
        /// </summary>
        void UpdateMeasurements()
        {
            if (preferredSide == WallViewModel.Side.Left)
            {
                measurement.startPoint = cornerFromLeft.V2toV3();
                measurement.endPoint = cornerToLeft.V2toV3();
            }
            else
            {
                measurement.startPoint = cornerToRight.V2toV3();
                measurement.endPoint = cornerFromRight.V2toV3();
            }

            measurement.UpdateMeasurements();
        }

        public void SetViewDirty()
        {
            viewIsDirty = true;
        }

        #endregion

        /// <summary>
        /// Detaches the mode handler from the active context and tells PlannerInterface that the
        /// wall is gone.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            if (context != null)
            {
                context.viewModeChanged -= OnViewModeChanged;
            }
            PlannerInterface.RemoveElementCallback(this, PlanElementType.Wall);
        }
    }
}
