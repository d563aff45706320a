/*
 * Abstract base for the augmented-reality view: a scene-wide singleton that loads a plan, a single
 * catalog item or a configuration under a root transform, orients and centres it, and keeps UI
 * helpers in step. Each load follows one sequence. PreSetPlan or PreSetObject clears the previous
 * content and cache, the content is created, and PostSetContent applies rotationOffset, recentres,
 * clears the cache and calls MainController.onUnityZenderiaPlanLoaded. Each frame it also checks
 * whether the content centre is on screen and, if not, places an edge arrow toward it. Help-view
 * modes go to a native library.
 */
using Rapi;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenderia
{
    public abstract class ARMain : PlanAppMain
    {
        public const float VERTICAL_DOWN_THRESHOLD = 0.9f;

        /// <summary>
        /// Subclasses pass this to their tracker as the device height above ground.
        /// </summary>
        protected const float DEVICE_HEIGHT_STANDING = 1.5f;

        protected const float INITIAL_DISTANCE = 2.5f;

        /// <summary>
        /// Values are sent to native code as integers starting at tooDark = 0, so member order
        /// matters.
        /// </summary>
        protected enum ARHelpViewMode
        {
            tooDark = 0,
            lightUp,
            noWalking,
            gestures,
            aimAtFloor,
            legacyDevice
        }

        [DllImport("ZenderiaCoreJNI", EntryPoint = "setArHelpViewMode")]
        protected static extern void setArHelpViewMode(int mode, bool enabled);

        private static ARMain instance = null;
        /// <summary>
        /// Returns the cached instance. If none is cached, it searches the scene on each access;
        /// when nothing is found it logs an error and returns null. By contrast, exists only checks
        /// the cached field.
        /// </summary>
        public static ARMain Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(ARMain)) as ARMain;
                    if (instance == null)
                    {
                        Debug.LogError("ZenderiaARMain instance does not exist");
                    }
                }
                return instance;
            }
        }

        public static bool exists
        {
            get { return instance != null; }
        }

        protected override ViewType sceneType
        {
            get
            {
                return ViewType.Augmented;
            }
        }

        public bool isTracking { get; private set; }

        override protected void CreateContext()
        {
            context = new Context(true, ViewType.Augmented, ViewMode.FreePerspective, false);
        }

        public override void Awake()
        {
            base.Awake();

            instance = this;
        }

        /// <summary>
        /// Order matters: reflection setup and the camera fallback happen before SetContent, which
        /// may load content immediately.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            InitRealtimeReflection();

            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            selectionHighlighter = Instantiate(Resources.Load<SelectionHighlighter>("SelectionHighlighter"));

            // After a delay of 3 this timeout clears the selection. Selecting an object starts it,
            // rotating or ending a drag resets it, and starting a drag pauses it.
            interactionTimeout = gameObject.AddComponent<Timeout>();
            interactionTimeout.delay = 3;
            interactionTimeout.timeout += OnInteractionTimeout;
            
            SetContent();
        }

        /// <summary>
        /// Only the first available source is loaded, in priority order: item, then configuration,
        /// then a non-zero configuration id.
        /// </summary>
        protected override void SetContent()
        {
            if (MainController.exists)
            {
                var controller = MainController.Instance;
                if (controller.item != null)
                {
                    SetItem(controller.item.Value);
                }
                else if (controller.configuration != null)
                {
                    SetConfiguration(controller.configuration);
                }
                else if (controller.configurationId != 0)
                {
                    SetPlanObjectId(controller.configurationId);
                }
            }

            base.SetContent();
        }

        private void OnInteractionTimeout()
        {
            SelectionManager.ClearSelection();
        }

        private void OnRotation()
        {
            interactionTimeout.Reset();
        }

        protected virtual void InitRealtimeReflection()
        {
            var reflectionUtils = LightingManager.Instance;
            reflectionUtils.dynamicLightProbe = true;
            reflectionUtils.SetLightProbePosition(Vector3.zero, Vector3.forward);
            reflectionUtils.SetLightProbeParameters(0.4f, 0);
        }

        protected override void Update()
        {
            base.Update();

            // The tracked point is the content's bounds centre in world space; root's position is
            // used when no plan view exists.
            var crossPosition = plan == null || plan.viewObject == null ? root.position : plan.viewObject.transform.TransformPoint(plan.bounds.center);
            var point = mainCamera.WorldToViewportPoint(crossPosition);
            // Viewport coordinates run from 0 to 1 on screen, so any component outside that range
            // counts as off screen.
            outOfSight = point.x < 0 || point.x > 1 || point.y < 0 || point.y > 1;
            if (outOfSight)
            {
                EnsureOutOfSightArrow();
                point.z = 0;

                // The arrow is rotated by the angle between the offset from the viewport centre
                // and Vector2.left.
                outOfSightArrow.localEulerAngles = new Vector3(0, 0, LinearAlgebraUtils.Angle(new Vector2(point.x - 0.5f, point.y - 0.5f), Vector2.left));
                point.x = Mathf.Clamp01(point.x);
                point.y = Mathf.Clamp01(point.y);
                // After clamping to the screen edge, y becomes an offset below the top; for
                // example, viewport y 0.25 becomes -0.75. The viewport values are then turned into
                // pixels and divided by guiScale.
                point.y -= 1;
                outOfSightArrow.anchoredPosition = new Vector2(point.x * Screen.width / MainController.guiScale, point.y * Screen.height / MainController.guiScale);
            }
            else if (outOfSightArrow != null)
            {
                outOfSightArrow.gameObject.SetActive(false);
            }
        }

        protected override void SetContentWhenStandalone()
        {
        }

        /// <summary>
        /// The arrow is created once from Resources and parented to the constant GUI canvas without
        /// keeping its world position; afterwards it is only reactivated.
        /// </summary>
        void EnsureOutOfSightArrow()
        {
            if (outOfSightArrow == null)
            {
                outOfSightArrow = Instantiate(Resources.Load<RectTransform>("OutOfSightArrow"));
                outOfSightArrow.SetParent(MainController.guiCanvasConstant.transform, false);
            }
            outOfSightArrow.gameObject.SetActive(true);
        }

        public override void SetPlanXml(string planXml, int objectIdToIsolate = -1, bool editable = true)
        {
            PreSetPlan();

            plan = Zenderia.Planner.PlannerInterface.LoadPlanXml(planXml, context, root, -1);
            planTransform = plan.viewObject.transform;

            PostSetContent();
        }

        /// <summary>
        /// Color and dimensions are overridden only when given, and the flips only when true, so
        /// false leaves the model's own flip untouched.
        /// </summary>
        public void SetItem(ItemParameter item)
        {
            PreSetObject();

            var planObjectViewModel = Zenderia.Planner.PlannerInterface.AddPlanObject(item);
            if (item.color != null)
            {
                planObjectViewModel.color = item.color.Value;
            }
            if (item.dimensions != null)
            {
                planObjectViewModel.dimensions = item.dimensions.Value;
            }
            if (item.flipX)
            {
                planObjectViewModel.flipX = item.flipX;
            }
            if (item.flipY)
            {
                planObjectViewModel.flipY = item.flipY;
            }
            SetPlanObjectObject(planObjectViewModel.viewObject);

            PostSetContent();
        }

        /// <summary>
        /// The view model is stored in a field so ClearContent can remove it later. Its rotation is
        /// set before the view object is created.
        /// </summary>
        public void SetPlanObjectId(int configurationId)
        {
            PreSetObject();

            planObjectViewModel = new ConfigurableObjectViewModel(configurationId);
            planObjectViewModel.rotation = rotationOffset;
            ObjectView viewObject = (ObjectView)planObjectViewModel.CreateViewObject(context, root);
            SetPlanObjectObject(viewObject);

            PostSetContent();
        }

        void OnConfigurationFirstConstruction()
        {
        }

        /// <summary>
        /// Removes the plan and then the configurable object, nulling each reference so a repeated
        /// call does nothing.
        /// </summary>
        public override void ClearContent()
        {
            if (plan != null)
            {
                ClearPlan();
                plan = null;
            }

            if (planObjectViewModel != null)
            {
                planObjectViewModel.RequestRemove();
                planObjectViewModel = null;
                planObjectView = null;
            }
        }

        /// <summary>
        /// Degrees around Y, applied to the plan view in PostSetContent.
        /// </summary>
        protected virtual float rotationOffset
        {
            get
            {
                return 155f;
            }
        }

        /// <summary>
        /// Shifts the plan view so that its bounds centre, projected to y = 0 and rotated by the
        /// view's local rotation, lands on the root origin. For example, centre (2,1,0) with no
        /// rotation gives localPosition (-2,0,0).
        /// </summary>
        public virtual void ResetTransformation()
        {
            if (plan != null && plan.viewObject != null)
            {
                Transform viewObjectTransform = plan.viewObject.transform;
                Bounds bounds = plan.bounds;
                Vector3 p = bounds.center;
                p.y = 0;
                p = viewObjectTransform.localRotation * p;
                plan.viewObject.transform.localPosition = -p;
            }
        }

        protected void ResetRootTransformation()
        {
            root.localPosition = Vector3.zero;
            root.localRotation = Quaternion.identity;
            _rotation = 0;
        }

        /// <summary>
        /// ResetTransformation runs before ClearContent, so it acts on the old plan while it still
        /// exists.
        /// </summary>
        protected void PreSetPlan()
        {
            ResetTransformation();
            ClearContent();
            MainController.PrepareClearCache();
        }

        /// <summary>
        /// After clearing, an empty plan is loaded so a single object has a plan to live in. It
        /// also sets planTransform, which GetWorldPosition3d relies on.
        /// </summary>
        protected virtual void PreSetObject()
        {
            PreSetPlan();
            plan = Zenderia.Planner.PlannerInterface.LoadPlanXml(string.Empty, context, root, -1);
            planTransform = plan.viewObject.transform;
        }

        void PostSetContent()
        {
            // Rotation is set before recentring because ResetTransformation uses the view's
            // localRotation.
            plan.viewObject.transform.localEulerAngles = new Vector3(0, rotationOffset, 0);
            ResetTransformation();
            MainController.ClearCache();
            MainController.onUnityZenderiaPlanLoaded();
        }

        protected virtual void SetPlanObjectObject(ObjectView newPlanObject)
        {
            this.planObjectView = newPlanObject;
        }

        public void SetConfiguration(Rapi.Component configuration)
        {
            SetConfiguration(configuration.configuration);
        }

        private void SetConfiguration(string configuration)
        {
            PreSetObject();

            MainController.ClearCache();
            PlanObjectViewModel planObjectViewModel = Zenderia.Planner.PlannerInterface.AddPlanObjectConfiguration(configuration);
            SetPlanObjectObject(planObjectViewModel.viewObject);

            PostSetContent();
        }

        void OnInitPlanFinished(PlanViewModel plan)
        {
            MainController.onUnityZenderiaPlanLoaded();
        }

        override protected void ClearPlan()
        {
            if (plan != null)
            {
                plan.RequestRemove();
            }
        }

        public override void SetCameraType(CameraController.CameraType type)
        {
            Debug.LogWarning("SetCameraType not supported in AR mode");
        }

        /// <summary>
        /// Unsubscribes from the timeout, releases the singleton only if it still points here, and
        /// destroys the arrow before the base quits.
        /// </summary>
        public override void Quit()
        {
            if (selectionHighlighter != null)
            {
                Destroy(selectionHighlighter.gameObject);
                selectionHighlighter = null;
            }

            interactionTimeout.timeout -= OnInteractionTimeout;
            
            if (instance == this)
            {
                instance = null;
            }

            if (outOfSightArrow != null)
            {
                Destroy(outOfSightArrow.gameObject);
            }

            base.Quit();
        }

        public virtual void StartTracking()
        {
        }

        public virtual void StopTracking()
        {
        }

        public void ShowAllPlanObjects()
        {
            if (this.plan == null)
            {
                return;
            }
            plan.ShowPlanObjectsNearActiveOne();
            Rapi.Interface.LoadCatalogItems();
        }

        public void ShowActivePlanObjectOnly()
        {
            if (this.plan == null)
            {
                return;
            }
            SelectionManager.ClearSelection();
            plan.ShowActivePlanObjectOnly();
        }

        private void OnModePressed()
        {
            MainController.Instance.SetView(ViewType.Object);
        }

        private void OnHelpPressed()
        {
        }

        private Timeout interactionTimeout;

        protected float _rotation = 0;
        /// <summary>
        /// The setter writes the value straight into root's Y Euler angle.
        /// </summary>
        public float rotation
        {
            get
            {
                return _rotation;
            }

            set
            {
                _rotation = value;
                root.localEulerAngles = new Vector3(0, _rotation, 0);
            }
        }
        public Transform root;

        protected Camera mainCamera;
        protected Transform planTransform;

        protected SelectionHighlighter selectionHighlighter;

        [SerializeField]
        protected Renderer reflectionSphereRenderer;

        [SerializeField]
        protected SceneGrid grid;

        /// <summary>
        /// Counts callers that need the grid. The grid stays enabled while the count is above 0,
        /// and the count is floored at 0; for example, two adds and one remove keep it enabled.
        /// </summary>
        private int gridUsers = 0;
        public void SceneGridAddUser()
        {
            gridUsers++;
            grid.enabled = true;
        }
        public void SceneGridRemoveUser()
        {
            gridUsers--;
            if (gridUsers <= 0)
            {
                grid.enabled = false;
                gridUsers = 0;
            }
        }

        ObjectViewModel planObjectViewModel;
        protected ObjectView planObjectView;

        bool outOfSight = false;
        RectTransform outOfSightArrow;

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();

            // Highlighting runs only in an editable context. A cleared selection hides the
            // highlighter; an object view becomes its target, and the timeout starts unless a drag
            // is in progress.
            if (context.editable)
            {
                var selectable = SelectionManager.selected;
                if (selectable == null)
                {
                    selectionHighlighter.enabled = false;
                }
                else
                {
                    ViewBase viewObject = selectable.target as ViewBase;
                    if (viewObject is ObjectView)
                    {
                        ObjectView objectView = viewObject as ObjectView;
                        selectionHighlighter.SetTarget(objectView);
                        if (!planElementDragged)
                        {
                            interactionTimeout.Start();
                        }
                    }
                }
            }
        }

        public override void OnClickGround(Vector2 position)
        {
            OnClickEmptySpace();
        }

        public override void OnClickEmptySpace()
        {
            SelectionManager.ClearSelection();
        }

        /// <summary>
        /// Converts viewport coordinates to pixels, finds the ground point with a limit of 7, and
        /// returns it in the plan's local space. Content must be loaded first so that planTransform
        /// is set.
        /// </summary>
        public override Vector3 GetWorldPosition3d(Vector2 viewportPosition)
        {
            var position = new Vector2(viewportPosition.x * Screen.width, viewportPosition.y * Screen.height);
            Vector2 intersectionPoint;
            mainCamera.GetGroundPositionClamped(position, out intersectionPoint, 7f);
            return planTransform.InverseTransformPoint(MeshUtils.V2toV3(intersectionPoint));
        }

        public override void OnPlanElementDragStart()
        {
            base.OnPlanElementDragStart();

            interactionTimeout.SetPause(true);
        }

        public override void OnPlanElementDragEnd()
        {
            base.OnPlanElementDragEnd();

            interactionTimeout.Reset();
        }

        /// <summary>
        /// Logs the request, then passes the enum to native code as its integer value.
        /// </summary>
        protected void SetArHelpViewMode(ARHelpViewMode mode, bool enabled = true)
        {
            UnityEngine.Debug.LogFormat("SetArHelpViewMode: {0} to {1}", mode, enabled);
            setArHelpViewMode((int)mode, enabled);
        }
    }
}
