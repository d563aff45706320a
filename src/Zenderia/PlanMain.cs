using UnityEngine;
using UnityEngine.EventSystems;
using Zenderia.Planner;

namespace Zenderia
{
    /// <summary>
    /// Scene entry point of the plan editor: loads the plan, draws walls from the pointer on the
    /// ground, runs the measure tool and the draft image, and places the first-person avatar.
    /// </summary>
    public class PlanMain : PlanAppMain
    {
        private static PlanMain instance = null;
        public static PlanMain Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(PlanMain)) as PlanMain;
                    if (instance == null)
                    {
                        Debug.LogError("PlanMain instance does not exist");
                    }
                }
                return instance;
            }
        }

        public static bool exists
        {
            get { return instance != null; }
        }

        protected override ViewType sceneType { get { return ViewType.Plan; } }

        /// <summary>
        /// While the plan has no wall, a single click on the ground starts drawing; otherwise it
        /// takes a double click.
        /// </summary>
        public bool firstWallWithSingleClick { get; set; }

        public bool hasCharacter { get { return character != null; } }

        private WallDrawingManager wallDrawingManager = new WallDrawingManager();
        private bool measurementMode;
        // The measure whose second point follows the pointer until the next click.
        private MeasureViewModel newMeasure;
        private bool draftEditMode;
        private DraftMeasurement draftMeasurement;
        private ImageGizmo imageGizmo;
        private ObjectIconsMenu objectIconsMenu;
        private DistanceMeasurement distanceMeasurement;
        private DimensionsMeasurement dimensionsMeasurement;
        private ICharacterController character;
        private TenantSkinElements tenantSkinElements;

        private bool wallDrawingAllowed
        {
            get { return plan != null && plan.editable && !measurementMode && context.viewMode == ViewMode.TopOrthogonal; }
        }

        public override void Awake()
        {
            base.Awake();
            instance = this;
        }

        protected override void CreateContext()
        {
            // The scene starts in top view, so the first camera controller must be the orthogonal one.
            context = new Context(true, ViewType.Plan, ViewMode.TopOrthogonal, false);
        }

        protected override void Start()
        {
            OrthoBoundsCameraController orthoController = null;
            foreach (CameraController controller in MainCamera.Instance.controllers)
            {
                if (controller is OrthoBoundsCameraController)
                {
                    orthoController = (OrthoBoundsCameraController)controller;
                }
                else if (controller is FirstPersonCameraController)
                {
                    character = ((FirstPersonCameraController)controller).character;
                }
            }
            PlanObjectConstantGizmo.Instance.SetCameraController(orthoController);
            imageGizmo = Instantiate(Resources.Load<ImageGizmo>("Prefabs/ImageGizmo"));
            imageGizmo.SetCameraController(orthoController);
            imageGizmo.Disable();

            objectIconsMenu = Instantiate(Resources.Load<ObjectIconsMenu>("Prefabs/ObjectIconsMenu"));
            objectIconsMenu.Init(MainController.guiCanvas.transform);
            objectIconsMenu.SetActive(false);

            distanceMeasurement = DistanceMeasurement.CreateDistanceMeasurement(MainController.guiCanvasConstant.transform);
            dimensionsMeasurement = DimensionsMeasurement.CreateDimensionsMeasurement(MainController.guiCanvasConstant.transform);
            tenantSkinElements = gameObject.AddComponent<TenantSkinElements>();

            // Loads the stored plan, so everything above must exist first.
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
            bool snappingChanged = CheckSnappingActivity();
            Vector2 position;
            if ((wallDrawingManager.active || newMeasure != null) && MainCamera.Instance.GetGroundPosition(Input.mousePosition, out position))
            {
                if (wallDrawingManager.active)
                {
                    // A snapping change moves the end node even when the pointer stands still.
                    wallDrawingManager.UpdatePosition(position, snappingChanged);
                }
                else if (!position.CloseTo(newMeasure.point2))
                {
                    newMeasure.point2 = position;
                }
            }
        }

        protected override void SetContentWhenStandalone()
        {
        }

        public override void SetPlanXml(string planXml, int objectIdToIsolate = -1, bool editable = true)
        {
            ClearPlan();
            MainController.PrepareClearCache();
            context.editable = editable;
            base.SetPlanXml(planXml, objectIdToIsolate, editable);
            // The node handles take taps and drags in an editable plan, not only while drawing.
            plan.viewObject.SetNodesActive(editable);
            SetBoundsTarget(plan.boundsTarget, true, defaultCameraPitchTop, defaultCameraYawTop);
            MainController.ClearCache();
            MainController.onUnityZenderiaPlanLoaded();
            // The object to configure is isolated as the app's isolate_object does.
            if (objectIdToIsolate != -1 && Configurator.ConfiguratorInterface.GetPlanObjectByConfigurationId(objectIdToIsolate, out var planObject))
            {
                MainController.IsolatePlanObject(planObject.objectView, editable);
            }
        }

        protected override void ClearPlan()
        {
            StopWallDrawing();
            SetMeasurementMode(false);
            base.ClearPlan();
        }

        public override void Quit()
        {
            if (instance == this)
            {
                instance = null;
            }
            imageGizmo.UnsetCameraController();
            // The menu hangs under the GUI canvas, which outlives the scene.
            Destroy(objectIconsMenu.gameObject);
            base.Quit();
        }

        #region pointer
        public override void OnClickGround(Vector2 position)
        {
            if (wallDrawingManager.active)
            {
                wallDrawingManager.AddNode(position);
            }
            else if (measurementMode)
            {
                AddMeasurePoint(position);
            }
            else if (wallDrawingAllowed && firstWallWithSingleClick && plan.wallCount == 0)
            {
                BeginWallDrawing(position);
            }
            else
            {
                base.OnClickGround(position);
            }
        }

        /// <summary>
        /// A double click ends the drawing, or in top view starts one; in perspective it resets the
        /// camera.
        /// </summary>
        public override void OnDoubleClickGround(Vector2 position)
        {
            if (wallDrawingManager.active)
            {
                wallDrawingManager.Stop();
            }
            else if (wallDrawingAllowed)
            {
                BeginWallDrawing(position);
            }
            else if (!measurementMode)
            {
                base.OnDoubleClickGround(position);
            }
        }

        public void OnFloorViewDoubleClick(PointerEventData eventData)
        {
            Vector2 position;
            if (MainCamera.Instance.GetGroundPosition(eventData.position, out position))
            {
                OnDoubleClickGround(position);
            }
        }

        /// <summary>
        /// While drawing, the floating end node lies under the pointer and takes its clicks: one
        /// click fixes a node there, a double click ends the drawing. Returns whether the click was
        /// used, so the node is not selected.
        /// </summary>
        public bool NodeView2dOnPointerClick(PointerEventData eventData)
        {
            if (!wallDrawingManager.active)
            {
                return false;
            }
            Vector2 position;
            if (eventData.clickCount > 1)
            {
                wallDrawingManager.Stop();
            }
            else if (MainCamera.Instance.GetGroundPosition(eventData.position, out position))
            {
                wallDrawingManager.AddNode(position);
            }
            return true;
        }

        public void UpdateObjectIconMenuPosition(Vector2 position)
        {
            objectIconsMenu.SetClickPosition(position);
        }

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            IObjectIconsUser user = SelectionManager.somethingSelected ? SelectionManager.selected.target as IObjectIconsUser : null;
            if (user != null)
            {
                objectIconsMenu.SetUser(user);
            }
            objectIconsMenu.SetActive(user != null);
            UpdateDistanceMeasurements();
        }
        #endregion

        #region wall drawing
        void BeginWallDrawing(Vector2 position)
        {
            SelectionManager.ClearSelection();
            wallDrawingManager.BeginDrawing(position, plan.viewObject);
        }

        public void StopWallDrawing()
        {
            if (wallDrawingManager.active)
            {
                wallDrawingManager.Stop();
            }
        }

        /// <summary>
        /// Called back by the core once drawing has ended, however it ended.
        /// </summary>
        public void OnWallDrawingStopped()
        {
            if (wallDrawingManager.active)
            {
                wallDrawingManager.OnStopped();
            }
        }

        /// <summary>
        /// Plan bounds wait while walls or a measure are drawn or an element is dragged.
        /// </summary>
        public bool IsInteractionActive()
        {
            return wallDrawingManager.active || newMeasure != null || planElementDragged;
        }
        #endregion

        #region measurement
        /// <summary>
        /// The tool takes clicks on the ground: the first starts a measure, the second ends it and
        /// turns the tool off. Walls and floors let the clicks through while it is on.
        /// </summary>
        public void SetMeasurementMode(bool active)
        {
            if (plan == null || measurementMode == active)
            {
                return;
            }
            StopWallDrawing();
            if (newMeasure != null)
            {
                newMeasure.RequestRemove();
                newMeasure = null;
            }
            measurementMode = active;
            plan.viewObject.editable = plan.editable && !active;
            plan.SetFloorsInteractive(!active);
            Interface.OnMeasureToolChanged(active);
        }

        void AddMeasurePoint(Vector2 position)
        {
            if (newMeasure == null)
            {
                Vector2 modelPosition = position;
                VectorExtension.PositionViewToModel(ref modelPosition);
                PlannerInterface.addMeasure(modelPosition, modelPosition);
                newMeasure = plan.GetLatestMeasure();
                // Its handles would catch the second click.
                newMeasure.interactive = false;
            }
            else
            {
                newMeasure.point2 = position;
                newMeasure.interactive = true;
                newMeasure = null;
                PlannerInterface.endInteraction();
                SetMeasurementMode(false);
            }
        }

        /// <summary>
        /// Shows the distances to the walls and the dimensions of the selected plan object when the
        /// planner settings show measurements.
        /// </summary>
        public void UpdateDistanceMeasurements()
        {
            IObjectView view = SelectionManager.somethingSelected ? SelectionManager.selected.target as IObjectView : null;
            PlanObjectViewModel planObject = view != null ? view.viewModel as PlanObjectViewModel : null;
            if (planObject != null && MainController.plannerSettings.showMeasurements)
            {
                distanceMeasurement.SetUser(planObject);
                dimensionsMeasurement.SetUser(planObject);
            }
            else
            {
                distanceMeasurement.UnsetUser();
                dimensionsMeasurement.UnsetUser();
            }
        }
        #endregion

        #region first person
        /// <summary>
        /// Puts the avatar into the largest room, looking the way from the camera to it.
        /// </summary>
        public void SetCharacterInitialTransform()
        {
            Vector3 position = MainCamera.Instance.transform.position;
            position.y = 1f;
            float rotation = 0;
            if (plan != null)
            {
                plan.GetAvatarEntryPosition(ref position, ref rotation);
            }
            character.SetPosition(position);
            character.SetRotation(rotation);
        }
        #endregion

        #region draft
        /// <summary>
        /// In draft edit mode the latest image gets the rotate gizmo and a measuring tape whose
        /// typed length ApplyDraft turns into the image scale; text labels and measures let the
        /// pointer through meanwhile.
        /// </summary>
        public void SetDraftEditMode(bool active)
        {
            if (plan == null)
            {
                return;
            }
            draftEditMode = active;
            plan.SetInteractiveForDraftEditMode(!active);
            if (draftMeasurement != null)
            {
                Destroy(draftMeasurement.gameObject);
                draftMeasurement = null;
            }
            imageGizmo.Disable();
            ImageViewModel image = plan.GetLatestImage();
            if (active && image != null)
            {
                draftMeasurement = DraftMeasurement.CreateDraftMeasurement(plan.viewObject.imageGuiTree.transform, new DraftMeasurementViewModel());
                draftMeasurement.SetUser(draftMeasurement.viewModel);
                draftMeasurement.Reset(image);
                imageGizmo.SetTarget(image);
            }
        }

        /// <summary>
        /// Replaces the draft: position in model units (mm), uniform scale, rotation in degrees;
        /// base64 image data, when given, is shown instead of the file and fitted to the view.
        /// </summary>
        public void SetDraftImage(string filePath, Vector2 position, float scale, float rotation, string base64Image)
        {
            if (plan == null)
            {
                return;
            }
            DeleteDraft();
            // The core adds the image synchronously, and the plan hands this data to it.
            plan.draftBase64String = base64Image;
            PlannerInterface.AddImage(filePath, new Vector3(position.x, position.y, 0), new Vector3(scale, scale, 1) * VectorExtension.VIEW_TO_MODEL_FACTOR, new Vector3(0, 0, rotation * Mathf.Deg2Rad));
            plan.draftBase64String = string.Empty;
            SetDraftEditMode(draftEditMode);
        }

        public void ApplyDraft()
        {
            if (plan == null)
            {
                return;
            }
            ImageViewModel image = plan.GetLatestImage();
            if (draftMeasurement != null && image != null)
            {
                DraftMeasurementViewModel tape = draftMeasurement.viewModel;
                float length = tape.cleanedValue * VectorExtension.MODEL_TO_VIEW_FACTOR;
                if (length > 0 && tape.distance > 0)
                {
                    float factor = length / tape.distance;
                    image.scale = new Vector3(image.scale.x * factor, image.scale.y, image.scale.z * factor);
                    image.size = image.calcSize;
                    PlannerInterface.endInteraction();
                }
            }
            SetDraftEditMode(false);
        }

        public void DeleteDraft()
        {
            if (plan == null)
            {
                return;
            }
            ImageViewModel image = plan.GetLatestImage();
            if (image != null)
            {
                image.RequestRemove();
                SetDraftEditMode(draftEditMode);
            }
        }
        #endregion

        public void SetTenantSkinElements(string tenantSkinLogoPath, string tenantSkinNotePath, string tenantSkinZenderiaLogoPath)
        {
            tenantSkinElements.SetTenantSkinElements(tenantSkinLogoPath, tenantSkinNotePath, tenantSkinZenderiaLogoPath);
        }
    }
}
