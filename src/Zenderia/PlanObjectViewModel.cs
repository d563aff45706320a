/*
 * Presents one native plan object, including doors and windows, to views, the configurator and
 * measurement tools. Most properties read or write the native element through PlannerInterface on
 * each access, converting between model and view units. The constructor or OnPlanObjectCreated
 * registers configurable objects with ConfiguratorInterface, and Remove unregisters them.
 * InitViews creates an ObjectView unless isolation mode is on, and for non-configurable objects
 * also requests the catalog item; OnCatalogItemLoaded then corrects type, dimensions and
 * configurability. Isolation events hide other objects' views and later show them again, and
 * Changed passes each change on to the distance and dimension events.
 */
using Zenderia.Configurator;
using Rapi;
using Zenderia.Planner;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Zenderia
{
    public class PlanObjectViewModel : PlanElementViewModel, IObjectViewModel, ICatalogItemRequester, IConfigurationViewModel, IDuplicateable, IFlipable, IInspectable, IDistanceMeasurementUser, IDimensionsMeasurementUser
    {
        #region cons							
        /// <summary>
        /// Registration needs a non-negative configuration id, so with a negative id it is left to
        /// OnPlanObjectCreated.
        /// </summary>
        public PlanObjectViewModel(IntPtr reference, PlanViewModel planViewModel, ObjectType objectType) : base(reference, planViewModel)
        {
            this.objectType = objectType;
            isConfigurable = PlannerInterface.getPlanObjectConfigurable(reference);
            if (isConfigurable && configurationId >= 0)
            {
                ConfiguratorInterface.RegisterComponentPlanObject(this);
            }
        }
        #endregion

        #region properties						
        public CatalogItem catalogItem
        {
            get;
            private set;
        }

        public ObjectType objectType
        {
            get;
            private set;
        }

        /// <summary>
        /// Only doors and windows count here, which differs from ObjectViewModel's rule.
        /// </summary>
        public bool isWallSection
        {
            get
            {
                return objectType == ObjectType.Door || objectType == ObjectType.Window;
            }
        }

        public bool viewCreated
        {
            get
            {
                return viewObject != null;
            }
        }

        public DetailType detailType
        {
            get
            {
                // This is None until OnCatalogItemLoaded has stored the catalog item.
                return catalogItem != null ? catalogItem.detailTypeEnum : DetailType.None;
            }
        }

        public string id
        {
            get
            {
                return PlannerInterface.getPlanObjectCatalogItemId(nativeReference);
            }
        }

        public bool isConfigurable
        {
            get;
            private set;
        }

        public int configurationId
        {
            get
            {
                return PlannerInterface.getPlanObjectConfigurationId(nativeReference);
            }
            set
            {
            }
        }

        public bool isConfigurationLoaded
        {
            get
            {
                return PlannerInterface.getPlanObjectConfigurationLoaded(nativeReference);
            }
            set
            {
            }
        }

        public Vector3 position
        {
            get
            {
                Vector3 v;
                PlannerInterface.getPlanElementPosition(nativeReference, out v);
                VectorExtension.PositionModelToView(ref v);
                return v;
            }

            set
            {
                VectorExtension.PositionViewToModel(ref value);
                Zenderia.Planner.PlannerInterface.setPlanElementPosition(nativeReference, value);
            }
        }

        /// <summary>
        /// Native rotation is in radians with the opposite sign. For example, a native π/2 reads as
        /// -90 degrees, and setting 90 degrees writes -π/2, so the two directions round-trip.
        /// </summary>
        public float rotation
        {
            get
            {
                return -PlannerInterface.getPlanObjectRotation(nativeReference) * Mathf.Rad2Deg;
            }

            set
            {
                Zenderia.Planner.PlannerInterface.setPlanObjectRotation(nativeReference, -value * Mathf.Deg2Rad);
            }
        }

        virtual public Vector3 dimensions
        {
            get
            {
                Vector3 v;
                PlannerInterface.getPlanObjectDimensions(nativeReference, out v);
                VectorExtension.DimensionModelToView(ref v);
                return v;
            }

            // Resizing through this setter always keeps the centre in place; SetDimensions lets
            // the caller choose the anchor.
            set
            {
                Vector3 v = value;
                VectorExtension.DimensionViewToModel(ref v);
                PlannerInterface.setPlanObjectSize(nativeReference, v, Zenderia.Planner.Anchor.Center);
            }
        }

        public bool flipX
        {
            get
            {
                return PlannerInterface.getPlanObjectFlipX(nativeReference);
            }

            set
            {
                PlannerInterface.setPlanObjectFlipX(nativeReference, value);
            }
        }

        public bool flipY
        {
            get
            {
                return PlannerInterface.getPlanObjectFlipY(nativeReference);
            }
            set
            {
                PlannerInterface.setPlanObjectFlipY(nativeReference, value);
            }
        }

        public new Color? color
        {
            get
            {
                return PlannerInterface.GetPlanObjectColor(nativeReference);
            }
            // value.Value throws InvalidOperationException when null is assigned, so only real
            // colours can be set.
            set
            {
                PlannerInterface.setPlanObjectColor(nativeReference, value.Value.ToCombinedInt());
            }
        }

        /// <summary>
        /// Doors and windows cannot be rotated; only Default objects can.
        /// </summary>
        public bool rotatable
        {
            get
            {
                return objectType == ObjectType.Default;
            }
        }

        #region wall distances
        public event UnityAction distancesUpdated;

        /// <summary>
        /// Components are ordered Front, Back, Right, Left, not in Side's declaration order. Each
        /// side's search is capped by the object's maximum distance to the border.
        /// </summary>
        public virtual Vector4 distances { 
			get {
                float maxDist = this.GetMaxDistToBorderForPlanObject();
                return new Vector4(
                    GetDistToNextWallOnSide(Side.Front, maxDist),
                    GetDistToNextWallOnSide(Side.Back, maxDist),
                    GetDistToNextWallOnSide(Side.Right, maxDist),
                    GetDistToNextWallOnSide(Side.Left, maxDist));
            }
		}

        protected float GetMaxDistToBorderForPlanObject()
        {
            return PlannerInterface.getMaxDistToBorderForPlanObject(nativeReference);
        }

        /// <summary>
        /// The native result is scaled by 0.001, so 2500 becomes 2.5.
        /// </summary>
        protected float GetDistToNextWallOnSide(PlanObjectViewModel.Side side, float maxDist)
        {
            return PlannerInterface.getDistToNextWallOnSide(nativeReference, side, maxDist) * 0.001f;
        }
        #endregion
        /// <summary>
        /// Both flags stay false until the catalog item has loaded, and they are always false for
        /// configurable objects.
        /// </summary>
        public bool isFlipable
        {
            get
            {
                return !isConfigurable && catalogItem != null && catalogItem.flipable;
            }
        }

        public bool scalable
        {
            get
            {
                return !isConfigurable && catalogItem != null && catalogItem.scaleable;
            }
        }

        public event UnityAction dimensionsUpdated;
        #endregion

        #region views							
        /// <summary>
        /// view and objectView expose the same ObjectView, one typed as the interface and one as
        /// the concrete class.
        /// </summary>
        public IObjectView view
        {
            get
            {
                return viewObject;
            }
        }

        public ObjectView viewObject
        {
            get;
            protected set;
        }

        public void SetView(ObjectView view)
        {
            viewObject = view;
        }

        virtual protected void OnLoadingError()
        {
            // view is null until a view is created, so this is only valid after EnsureView has
            // run.
            view.OnLoadingError();
        }
        #endregion

        #region views							
        /// <summary>
        /// The catalog item overrides what the constructor read. A type mismatch is logged but the
        /// catalog type wins, and for non-scalable items the native size is reset to the catalog
        /// size. isConfigurable is recomputed from whether the catalog item has a configuration
        /// string.
        /// </summary>
        public void OnCatalogItemLoaded(CatalogItem catalogItem)
        {
            this.catalogItem = catalogItem;
            ObjectType objType = ObjectTypeHelper.ParseObjectType(catalogItem.type);
            if (this.objectType != objType)
            {
                Debug.LogErrorFormat("plan object ({0}): type mismatch {1}!={2}", catalogItem.id, this.objectType, objType);
            }
            this.objectType = objType;
            Vector3 dims = catalogItem.dimensions;
            VectorExtension.DimensionModelToView(ref dims);
            // Catalog dimensions are converted to view units first so they can be compared with
            // the view-space dimensions property.
            if (!catalogItem.scaleable && this.dimensions != dims)
            {
                Debug.LogErrorFormat("plan object ({0}): dimensions mismatch {1}!={2}", catalogItem.id, this.dimensions, dims);
                this.dimensions = dims;
            }
            isConfigurable = !String.IsNullOrEmpty(catalogItem.configuration);
        }

        public void OnCatalogItemLoadError()
        {
            Debug.LogError("Loading CatalogItem failed!");
        }

        /// <summary>
        /// The subscriptions are made even when EnsureView skips creation in isolation mode, so the
        /// exit handler can build the view later.
        /// </summary>
        override public void InitViews(IContext context)
        {
            EnsureView();
            context.enterIsolationMode += Context_enterIsolationMode;
            context.exitIsolationMode += Context_exitIsolationMode;
        }

        /// <summary>
        /// Does nothing once a view exists or while isolation mode is on, so repeated calls are
        /// harmless. The catalog request is made only for non-configurable objects. It passes this
        /// object as the requester, and this object implements OnCatalogItemLoaded and
        /// OnCatalogItemLoadError.
        /// </summary>
        private void EnsureView()
        {
            if (!viewCreated && !context.isolationMode)
            {
                PlanView p = planViewModel.viewObject;
                GameObject obj = new GameObject();
                ObjectView objectView = obj.AddComponent<ObjectView>();
                objectView.Init(this, context, p, p.planObjectsTree, true, context.editable);
                viewObject = objectView;
                if (!this.isConfigurable)
                {
                    Rapi.Interface.RequestCatalogItem(this, id);
                }
            }
        }

        /// <summary>
        /// The isolated object's own view is created if it is missing; every other object that has
        /// a view is hidden.
        /// </summary>
        private void Context_enterIsolationMode(IContext context, IObjectView isolatedObject)
        {
            if (isolatedObject == objectView)
            {
                EnsureView();
            }
            else
            {
                if (viewCreated)
                {
                    objectView.visible = false;
                }
            }
        }

        /// <summary>
        /// Leaving isolation creates any view that was skipped during it, then shows the view again
        /// as not editable.
        /// </summary>
        private void Context_exitIsolationMode(IContext context, IObjectView isolatedObject)
        {
            EnsureView();
            objectView.editable = false;
            objectView.visible = true;
        }
        #endregion

        #region update
        public void ConfigurableObjectUpdated()
        {
        }

        public void ConfigurationUpdated()
        {
            // An object without a view (one added in isolation mode) has nothing to update.
            if (viewConfigurable != null)
            {
                viewConfigurable.ConfigurationUpdated();
            }
        }

        /// <summary>
        /// Assumes a view exists and has a configurable component.
        /// </summary>
        public void ConstructionDone()
        {
            (view as ObjectView).GetConfigurable().ConstructionDone();
        }

        /// <summary>
        /// On success only the configurable view is notified, and without one nothing happens. On
        /// failure the error is shown only if a view exists.
        /// </summary>
        public void OnConfigurationLoaded(bool success)
        {
            if (success)
            {
                if (viewConfigurable != null)
                {
                    viewConfigurable.OnConfigurationLoaded();
                }
            }
            else if (viewCreated)
            {
                // A failed load is shown on the view, if it has one.
                view.OnLoadingError();
            }
        }

        /// <summary>
        /// Entry point for objects whose configuration id was not valid at construction; it
        /// registers them with the configurator at this point.
        /// </summary>
        public void OnPlanObjectCreated(int objectId)
        {
            this.configurationId = objectId;
            ConfiguratorInterface.RegisterComponentPlanObject(this);
        }
        #endregion

        public ObjectView objectView
        {
            get
            {
                return view as ObjectView;
            }
        }

        public ObjectViewConfigurable viewConfigurable
        {
            get
            {
                return objectView == null ? null : objectView.GetConfigurable();
            }
        }

        /// <summary>
        /// Without a view, this falls back to the top of the object's bounds. For example, position
        /// (1, 0, 2) with height 0.8 gives (1, 0.8, 2).
        /// </summary>
        public virtual Vector3 GetGizmoPosition()
        {
            Vector3 p = position;
            if (viewCreated)
            {
                return viewObject.GetGizmoPosition2d();
            }
            else
            {
                return new Vector3(p.x, p.y + dimensions.y, p.z);
            }
        }

        /// <summary>
        /// Duplicate is always offered. Delete, Flip and Configure need the object unlocked, while
        /// Inspector is offered to non-configurable objects even when locked. So a locked
        /// non-configurable object gets Duplicate and Inspector. An unlocked configurable one gets
        /// Duplicate, Delete and Configure, but no Flip, because isFlipable is false for
        /// configurable objects.
        /// </summary>
        public virtual ObjectIconsMenu.ObjectIconFeature GetFeatures()
        {
            // The lock state is read once, since each read goes to the native planner.
            bool locked = isLocked;
            ObjectIconsMenu.ObjectIconFeature result = ObjectIconsMenu.ObjectIconFeature.Duplicate;
            if (!locked)
            {
                result |= ObjectIconsMenu.ObjectIconFeature.Delete;
                if (isFlipable)
                {
                    result |= ObjectIconsMenu.ObjectIconFeature.Flip;
                }
            }
            if (isConfigurable)
            {
                if (!locked)
                {
                    result |= ObjectIconsMenu.ObjectIconFeature.Configure;
                }
            }
            else
            {
                result |= ObjectIconsMenu.ObjectIconFeature.Inspector;
            }
            return result;
        }

        public void SetDimensions(Vector3 newDimensions, Zenderia.Planner.Anchor anchor)
        {
            VectorExtension.DimensionViewToModel(ref newDimensions);
            PlannerInterface.setPlanObjectSize(nativeReference, newDimensions, anchor);
        }

        #region emit changes					
        /// <summary>
        /// Base change handling runs first. Then listeners of distances and dimensions are told to
        /// re-read them, so both derived values are refreshed on every change.
        /// </summary>
        override public void Changed()
        {
            base.Changed();
            if (distancesUpdated != null)
            {
                distancesUpdated();
            }
            if (dimensionsUpdated != null)
            {
                dimensionsUpdated();
            }
        }
        #endregion

        #region remove							
        /// <summary>
        /// The context handlers are removed first so a removed object no longer reacts to isolation
        /// mode. The planner callback comes last.
        /// </summary>
        public override void Remove()
        {
            if (context != null)
            {
                context.enterIsolationMode -= Context_enterIsolationMode;
                context.exitIsolationMode -= Context_exitIsolationMode;
            }
            // Before base cleanup clears the native reference the configuration id is read from.
            ConfiguratorInterface.UnRegisterComponentPlanObject(this);
            base.Remove();
			Zenderia.Planner.PlannerInterface.RemoveElementCallback(this, Zenderia.Planner.PlanElementType.Object);
        }
        #endregion

        #region requests						
        public void RequestDuplicate()
        {
            PlannerInterface.duplicatePlanObject(nativeReference, 1);
        }

        /// <summary>
        /// Steps through four states in a cycle: none, X, X and Y, Y, then none again. It toggles X
        /// when both flags match and Y otherwise. endInteraction is called once after the write.
        /// </summary>
        public void RequestFlip()
        {
            bool x = flipX;
            bool y = flipY;
            if (x == y)
            {
                flipX = !x;
            }
            else
            {
                flipY = !y;
			}
			Zenderia.Planner.PlannerInterface.endInteraction();
		}
		#endregion

        /// <summary>
        /// Values are passed as-is to getDistToNextWallOnSide.
        /// </summary>
        public enum Side
        {
            Back,
            Left,
            Right,
            Front
        }
    }
}
