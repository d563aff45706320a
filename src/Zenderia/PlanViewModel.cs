/*
 * Holds the view-side state of one plan. It keeps a list for each element kind (nodes, walls,
 * floors, objects, texts, measures, images), the PlanView game object, the scene bounds and the
 * active object. The native reference starts as zero and is supplied later through SetReference.
 * InitPlan then builds bounds and views for everything stored so far. After that, the Add methods
 * build views at once; nodes and images get views at once in either case. Context events and the
 * static unit event are attached in the constructor and detached in Remove, and lists shrink
 * through RemoveElementCallback.
 */
using System;
using UnityEngine;
using Zenderia.Planner;
using System.Collections.Generic;
using Rapi;

namespace Zenderia
{
    public class PlanViewModel : NativeViewModel
    {
        /// <summary>
        /// Created in InitPlan on the view's game object. ApplyBounds writes to it, so ApplyBounds
        /// and UpdateBounds need InitPlan to have run first.
        /// </summary>
        [HideInInspector] public BoundsTarget boundsTarget;

        public enum PlanLoadMode { Full, ActiveObjectOnly };
        public PlanLoadMode loadMode;

        public event PlanEvent onInitPlanFinished;
        public event PlanEvent onBoundsCalculated;

        /// <summary>
        /// The base gets a zero native reference. InitBounds reads native bounds through
        /// nativeReference, so SetReference has to come before InitPlan.
        /// </summary>
        public PlanViewModel(Transform parent, IContext context) : base(IntPtr.Zero)
        {
            _context = context;
            // Starts from the context's flag. InitPlan overwrites it with its own argument.
            editable = context.editable;
            // These handlers and the static unit handler below are detached only in Remove. Until
            // then the context and PlannerInterface keep this instance reachable.
            _context.viewModeChanged += OnViewModeChanged;
            _context.wallDrawingActiveChanged += OnWallDrawingActiveChanged;

            viewObject = PlanView.CreatePlanView(_context, parent);

            initialized = false;

            // The Add methods fill these lists and RemoveElementCallback shrinks them. The InitAll
            // and RemoveAll loops walk them.
            nodes = new List<NodeViewModel>();
            walls = new List<WallViewModel>();
            floors = new List<FloorViewModel>();
            planObjects = new List<PlanObjectViewModel>();
            textElements = new List<TextViewModel>();
            measureElements = new List<MeasureViewModel>();
            imageElements = new List<ImageViewModel>();

            PlannerInterface.unitChanged += UnitChanged;
        }

        public bool editable { get; private set; }
        private IContext _context;
        //  true if InitPlan was called
        public bool initialized { get; private set; }

        public PlanView viewObject { get; protected set; }

        private List<NodeViewModel> nodes;
        private List<WallViewModel> walls;
        private List<FloorViewModel> floors;
        private List<PlanObjectViewModel> planObjects;
        private List<TextViewModel> textElements;
        private List<MeasureViewModel> measureElements;
        private List<ImageViewModel> imageElements;

        public void SetReference(IntPtr nativeReference)
        {
            this.nativeReference = nativeReference;
        }

        /** 
         * Whether this plan has an active object.
         * Newly created objects are not active, but selected.
         * The object has to be placed first to count as active.
         **/
        public bool isAnObjectActive { get { return activeObject != null; } }
        /** The currently active object when 'isAnObjectActive' is true; otherwise null. */
        public IObjectViewModel activeObject { get; private set; }

        /** Whether this plan has an active 3d object. */
        public bool isAnObject3dActive { get { return activeObject3d != null && activeObject3d as UnityEngine.Object != null; } }
        /** The currently active 3d object when 'isAnObject3dActive' is true; otherwise null. */
        public IObjectView activeObject3d { get; private set; }

        /// <summary>
        /// Held in view space: VectorsToBounds converts the native origin and size before they are
        /// stored here.
        /// </summary>
        public Bounds bounds { get; private set; }
        /// <summary>
        /// Reads origin and size from the native plan, converts them and pushes them to
        /// boundsTarget. SetBounds only stores the value, while UpdateBounds stores it and pushes
        /// it.
        /// </summary>
        public void InitBounds()
        {
            Vector3 origin, size;
            PlannerInterface.getPlanBounds(nativeReference, out origin, out size);
            bounds = VectorsToBounds(origin, size);
            ApplyBounds();
        }

        public void SetBounds(Vector3 origin, Vector3 size)
        {
            bounds = VectorsToBounds(origin, size);
        }

        public void UpdateBounds(Vector3 origin, Vector3 size)
        {
            SetBounds(origin, size);
            ApplyBounds();
        }

        public void ApplyBounds() { boundsTarget.bounds = bounds; }

        /// <summary>
        /// Native values give a corner and an extent, and the centre is the corner plus half the
        /// extent, worked out in model space before conversion. Example: origin (0,0,0) with size
        /// (4,2,6) gives the model-space centre (2,1,3), which PositionModelToView then maps. The
        /// size is converted on its own with DimensionModelToView.
        /// </summary>
        Bounds VectorsToBounds(Vector3 origin, Vector3 size)
        {
            var newBounds = new Bounds();
            Vector3 pos = origin + size * 0.5f;
            VectorExtension.PositionModelToView(ref pos);
            newBounds.center = pos;

            size.DimensionModelToView();
            newBounds.size = size;
            return newBounds;
        }

        /// <summary>
        /// boundsTarget has to be added before InitBounds, since ApplyBounds writes to it.
        /// onInitPlanFinished fires before bounds exist and before any element view is built.
        /// onBoundsCalculated fires right after the bounds are set, still before the views.
        /// </summary>
        public void InitPlan(bool editable)
        {
            this.editable = editable;

            boundsTarget = viewObject.gameObject.AddComponent<BoundsTarget>();

            if (onInitPlanFinished != null)
                onInitPlanFinished(this);
            InitBounds();
            if (onBoundsCalculated != null)
                onBoundsCalculated(this);

            // Builds views for everything the Add methods stored while initialized was false.
            // There is no node or image loop, because those Add methods build views immediately.
            InitAllWalls();
            InitAllFloors();
            InitAllPlanObjects();
            InitAllTextElements();
            InitAllMeasureElements();

            // Nodes start hidden. OnWallDrawingActiveChanged shows them while wall drawing is
            // active or the plan is editable.
            viewObject.SetNodesActive(false);
            viewObject.editable = editable;

            // Set last, so an Add call made by the event handlers above only stores its element,
            // and the InitAll loops then build it once.
            initialized = true;
        }

        public ViewMode currentViewMode { get { return _context.viewMode; } }

        /// <summary>
        /// Switching to free perspective drops the selection and ends any wall drawing. Other modes
        /// leave both untouched.
        /// </summary>
        void OnViewModeChanged(IContext context)
        {
            if (context.viewMode == ViewMode.FreePerspective)
            {
                SelectionManager.ClearSelection();
                PlanMain.Instance.StopWallDrawing();
            }
        }

        void OnWallDrawingActiveChanged(IContext context)
        {
            viewObject.SetNodesActive(context.wallDrawingActive || editable);
        }


        void InitAllWalls()
        {
            for (int i = 0; i < walls.Count; i++)
            {
                walls[i].InitViews(_context);
            }
        }

        void InitAllFloors()
        {
            for (int i = 0; i < floors.Count; i++)
            {
                floors[i].InitViews(_context);
            }
        }

        void InitAllPlanObjects()
        {
            for (int i = 0; i < planObjects.Count; i++)
            {
                planObjects[i].InitViews(_context);
            }
        }

        void InitAllTextElements()
        {
            for (int i = 0; i < textElements.Count; i++)
            {
                textElements[i].InitViews(_context);
            }
        }

        void InitAllMeasureElements()
        {
            for (int i = 0; i < measureElements.Count; i++)
            {
                measureElements[i].InitViews(_context);
            }
        }

        /// <summary>
        /// Unlike most Add methods, this builds a node's views even before InitPlan, which has no
        /// node loop.
        /// </summary>
        public void AddNode(NodeViewModel nodeViewModel)
        {
            nodes.Add(nodeViewModel);
            nodeViewModel.InitViews(_context);
        }

        /// <summary>
        /// Before InitPlan the wall is only stored. Afterwards its views are built, PlanMain's
        /// first-wall single-click flag is cleared and catalog items are reloaded.
        /// RemoveElementCallback sets the flag again when the last wall goes.
        /// </summary>
        public void AddWall(WallViewModel wallViewModel)
        {
            walls.Add(wallViewModel);
            if (initialized)
            {
                wallViewModel.InitViews(_context);
                if (PlanMain.exists) PlanMain.Instance.firstWallWithSingleClick = false;
                Rapi.Interface.LoadCatalogItems();
            }
        }

        /// <summary>
        /// The floor is made interactive only when the plan is editable and, if the current app
        /// main is a PlanMain, no interaction is running there. Any other app main leaves the floor
        /// at the editable value.
        /// </summary>
        public void AddFloor(FloorViewModel floorViewModel)
        {
            floors.Add(floorViewModel);
            if (initialized)
            {
                floorViewModel.InitViews(_context);
                bool interactive = editable;
                if (interactive)
                {
                    var planMain = MainController.currentAppMain as PlanMain;
                    if (planMain != null)
                    {
                        interactive &= !planMain.IsInteractionActive();
                    }
                }
                floorViewModel.viewObject.interactive = interactive;
                Rapi.Interface.LoadCatalogItems();
            }
        }

        /// <summary>
        /// Same deferred pattern as AddWall: the object is only stored before InitPlan; afterwards
        /// its views are built and catalog items are reloaded.
        /// </summary>
        public void AddPlanObject(PlanObjectViewModel planObjectViewModel)
        {
            planObjects.Add(planObjectViewModel);
            if (initialized)
            {
                planObjectViewModel.InitViews(_context);
                Rapi.Interface.LoadCatalogItems();
            }
        }

        public void AddText(TextViewModel textViewModel)
        {
            textElements.Add(textViewModel);
            if (initialized)
            {
                textViewModel.InitViews(_context);
            }
        }

        /// <summary>
        /// Before InitPlan the measure is only stored; InitAllMeasureElements builds its views
        /// once, later.
        /// </summary>
        public void AddMeasure(MeasureViewModel measureViewModel)
        {
            measureElements.Add(measureViewModel);
            if (initialized)
            {
                measureViewModel.InitViews(_context);
            }
        }

        /// <summary>
        /// Views are built whatever initialized says, and the image view is attached to this plan's
        /// PlanView right after.
        /// </summary>
        public void AddImage(ImageViewModel imageViewModel)
        {
            imageElements.Add(imageViewModel);

            // Only draft data that SetDraftImage handed over replaces the image's own; the empty
            // default leaves it as it is.
            if(!string.IsNullOrEmpty(draftBase64String))
            {
                imageViewModel.base64String = draftBase64String;
            }

            imageViewModel.InitViews(_context);
            imageViewModel.view.Init(viewObject);
        }

        /// <summary>
        /// AddImage copies this into every image it adds while it is non-empty and never clears it,
        /// so it stays in effect for later images until it is set back to empty.
        /// </summary>
        public string draftBase64String = string.Empty;

        /// <summary>
        /// Every RemoveAll loop walks backwards, so the loop stays valid if an element's Remove
        /// takes it out of this list during the call.
        /// </summary>
        void RemoveAllNodes()
        {
            for (int n = nodes.Count - 1; n >= 0; n--)
            {
                nodes[n].Remove();
            }
        }

        void RemoveAllWalls()
        {
            for (int n = walls.Count - 1; n >= 0; n--)
            {
                walls[n].Remove();
            }
        }

        void RemoveAllFloors()
        {
            for (int n = floors.Count - 1; n >= 0; n--)
            {
                floors[n].Remove();
            }
        }

        void RemoveAllPlanObjects()
        {
            for (int n = planObjects.Count - 1; n >= 0; n--)
            {
                planObjects[n].Remove();
            }
        }

        void RemoveAllTextElements()
        {
            for (int n = textElements.Count - 1; n >= 0; n--)
            {
                textElements[n].Remove();
            }
        }

        void RemoveAllMeasureElements()
        {
            for (int n = measureElements.Count - 1; n >= 0; n--)
            {
                measureElements[n].Remove();
            }
        }

        /// <summary>
        /// Returns the most recently added measure still in the list, or null when the list is
        /// empty.
        /// </summary>
        public MeasureViewModel GetLatestMeasure()
        {
            if (measureElements.Count > 0)
                return measureElements[measureElements.Count - 1];
            else
                return null;
        }

        /// <summary>
        /// Same rule as GetLatestMeasure, for images.
        /// </summary>
        public ImageViewModel GetLatestImage()
        {
            if (imageElements.Count > 0)
                return imageElements[imageElements.Count - 1];
            else
                return null;
        }

        /// <summary>
        /// Floors without a view yet are skipped. The default argument turns interaction back on.
        /// </summary>
        public void SetFloorsInteractive(bool interactive = true)
        {
            for (int i = 0; i < floors.Count; i++)
            {
                if (floors[i] != null && floors[i].viewObject != null)
                {
                    floors[i].viewObject.interactive = interactive;
                }
            }
        }

        /// <summary>
        /// Sets the PlanView's floor visibility, then enables or disables the renderer on each
        /// stored floor's view.
        /// </summary>
        public void SetFloorsVisibility(bool visible)
        {
            viewObject.SetFloorVisibility(visible);
            for (int i = 0; i < floors.Count; i++)
            {
                if (floors[i] != null) floors[i].viewObject.GetComponent<Renderer>().enabled = visible;
            }
        }

        /// <summary>
        /// Switches the PlanView and every stored measure together; null measures are skipped.
        /// </summary>
        public void SetInteractiveForDraftEditMode(bool interactive)
        {
            viewObject.SetInteractiveForDraftEditMode(interactive);
            for (int i = 0; i < measureElements.Count; i++)
            {
                if (measureElements[i] != null)
                    measureElements[i].interactive = interactive;
            }
        }

        /// <summary>
        /// Takes an element out of its list by kind. An element that is not in the list leaves the
        /// list unchanged. An element whose class does not match the kind throws on the cast, and
        /// an unknown kind throws NotImplementedException. Removing the last wall sets PlanMain's
        /// first-wall single-click flag again, undoing what AddWall cleared.
        /// </summary>
        public void RemoveElementCallback(ViewModelBase element, PlanElementType type)
        {
            switch (type)
            {
                case PlanElementType.Node:
                    nodes.Remove((NodeViewModel)element);
                    break;
                case PlanElementType.Wall:
                    walls.Remove((WallViewModel)element);
                    if (walls.Count < 1 && PlanMain.exists)
                        PlanMain.Instance.firstWallWithSingleClick = true;
                    break;
                case PlanElementType.Floor:
                    floors.Remove((FloorViewModel)element);
                    break;
                case PlanElementType.Object:
                    planObjects.Remove((PlanObjectViewModel)element);
                    break;
                case PlanElementType.Text:
                    textElements.Remove((TextViewModel)element);
                    break;
                case PlanElementType.Measure:
                    measureElements.Remove((MeasureViewModel)element);
                    break;
                case PlanElementType.Image:
                    imageElements.Remove((ImageViewModel)element);
                    break;
                default:
                    throw new NotImplementedException("PlannerInterface.RemoveElementCallback");
            }
        }

        /// <summary>
        /// Gets number of walls from native plan.
        /// This can differ from <see cref="walls.Count"/> since
        /// walls are created while plan is loaded.
        /// </summary>
        public int wallCount { get { return PlannerInterface.getWallCount(); } }

        /// <summary>
        /// Gets number of images from native plan.
        /// This can differ from <see cref="imageElements.Count"/> since
        /// images are created while plan is loaded.
        /// </summary>
        public int imageCount { get { return PlannerInterface.getImageCount(); } }

        /// <summary>
        /// Sealed so that a removal request always goes through PlannerInterface.ClearPlan instead
        /// of ViewModelBase's direct Remove.
        /// </summary>
        public override sealed void RequestRemove()
        {
            PlannerInterface.ClearPlan(this);
        }

        /// <summary>
        /// base.Remove runs first, then the event handlers are detached. Elements go from texts
        /// down to nodes; walls, which read their end nodes through fromNode and toNode, are
        /// removed before the nodes. The PlanView goes last and viewObject is cleared.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            PlannerInterface.unitChanged -= UnitChanged;
            if (_context != null)
            {
                _context.viewModeChanged -= OnViewModeChanged;
                _context.wallDrawingActiveChanged -= OnWallDrawingActiveChanged;
            }

            RemoveAllTextElements();
            RemoveAllMeasureElements();
            RemoveAllPlanObjects();
            RemoveAllFloors();
            RemoveAllWalls();
            RemoveAllNodes();

            if (viewObject != null)
            {
                viewObject.OnRemove();
                viewObject = null;
            }
        }

        /** Selects an PlanObject that is not yet selected or currently not active. */
        public void ActivatePlanObject(IObjectView planObject)
        {
            // activeObject is taken from the view's own view model, so the two stay in step. A
            // null view throws here. ResetActivatePlanObject clears both together.
            activeObject3d = planObject;
            activeObject = activeObject3d.viewModel;
        }

        public void ResetActivatePlanObject()
        {
            activeObject3d = null;
            activeObject = null;
        }

        /// <summary>
        /// Places the avatar in the largest floor with an area above zero; rotation is measured
        /// from the given pos to the new centre. With no such floor it falls back to (1,1,1) and
        /// rotation 0.
        /// </summary>
        public void GetAvatarEntryPosition(ref Vector3 pos, ref float rotation)
        {
            // bestArea starts at 0 and the test is strictly greater, so zero-area floors are
            // skipped and, among equal largest areas, the first wins. Example: areas 0, 12 and 8
            // pick the second floor. start is taken once before the loop, so the rotation is
            // always measured from the caller's position. pos.y is kept unless the fallback
            // applies.
            var bestArea = 0.0f;
            Vector2 start = pos.V3toV2();
            foreach (FloorViewModel floor in floors)
            {
                if (bestArea < floor.area)
                {
                    bestArea = floor.area;
                    Vector2 newCenter = floor.randomPositionInside;
                    rotation = 90 - LinearAlgebraUtils.FullAngle(start, newCenter);
                    pos.x = newCenter.x;
                    pos.z = newCenter.y;
                }
            }
            if (bestArea == 0)
            {
                Debug.LogWarning("GetAvatarEntryPosition using fallback position");
                pos = new Vector3(1.0f, 1.0f, 1.0f);
                rotation = 0;
            }
        }

        public void RegisterRequiredDownloads()
        {
            Debug.LogWarning("PlanViewModel.RegisterRequiredDownloads not implemented");
        }

        public void ShowPlanObjectsNearActiveOne()
        {
            viewObject.ShowAllPlanObjects();
        }

        /// <summary>
        /// Refreshes labels that depend on units: wall measurements, floor 2D views and the
        /// measurement of each measure's 2D view. The Unity object checks skip labels and views
        /// that do not exist or have been destroyed.
        /// </summary>
        void UnitChanged()
        {
            if (walls != null)
                for (int i = 0; i < walls.Count; i++)
                {
                    if (walls[i].measurement)
                        walls[i].measurement.UnitChanged();
                }
            if (floors != null)
                for (int i = 0; i < floors.Count; i++)
                {
                    if (floors[i].view2d)
                        floors[i].view2d.UnitChanged();
                }
            for (int i = 0; i < measureElements.Count; i++)
            {
                if (measureElements[i].view2d)
                    measureElements[i].view2d.measurement.UnitChanged();
            }
        }

        /// <summary>
        /// Showing creates a wall's measurement first if it has none. Hiding never creates one, and
        /// ShowMeasurements ignores walls without one.
        /// </summary>
        public void ShowMeasurementsChanged(bool showMeasurements, bool showSelectionMeasurements)
        {
            for (int i = 0; i < walls.Count; i++)
            {
                if (showMeasurements)
                    walls[i].CreateMeasurements();
                walls[i].ShowMeasurements(showMeasurements);
            }
        }

        /// <summary>
        /// Floors without a 2D view are skipped; none are created here.
        /// </summary>
        public void ShowAreaChanged(bool showArea)
        {
            for (int i = 0; i < floors.Count; i++)
            {
                if (floors[i].view2d)
                    floors[i].view2d.ShowAreaChanged(showArea);
            }
        }

        public void ShowActivePlanObjectOnly()
        {
            viewObject.ShowActivePlanObjectOnly();
        }


        public delegate void PlanObjectDelegate(PlanObjectViewModel po);
        /// <summary>
        /// Calls func once per stored plan object in list order. WallWalker does the same for
        /// walls.
        /// </summary>
        public void PlanObjectWalker(PlanObjectDelegate func)
        {
            for (int i = 0; i < planObjects.Count; i++)
            {
                func(planObjects[i]);
            }
        }

        public delegate void WallDelegate(WallViewModel w);
        public void WallWalker(WallDelegate func)
        {
            for (int i = 0; i < walls.Count; i++)
            {
                func(walls[i]);
            }
        }
    }
}
