/*
 * Scene main for the object view, where one object is shown alone: a static item or a
 * configuration loaded by id. A load clears old content, creates the view through a view model,
 * enters isolation mode, frames the camera on the object's bounds, then notifies MainController.
 * Bounds updates resize the room and keep the editable flag applied. The camera is reframed after
 * drags and dock hints, and can be pointed at a single component until that component is
 * destroyed. One instance is kept, reachable through Instance.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using Zenderia.Configurator;

namespace Zenderia
{
    public class PlanObjectMain : AppMain
    {
        public BoundsTargetCameraController cameraController;
        public Room room;

        private ObjectView objectView;
        private bool objectEditable = true;
        private ComponentView framedComponent;

        protected override ViewType sceneType { get { return ViewType.Object; } }

        private static PlanObjectMain instance = null;
        /// <summary>
        /// Falls back to a scene search when the field is empty; logs an error and returns null if
        /// none exists.
        /// </summary>
        public static PlanObjectMain Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(PlanObjectMain)) as PlanObjectMain;
                    if (instance == null)
                    {
                        Debug.LogError("PlanObjectMain instance does not exist");
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// Checks only the cached field and never searches the scene.
        /// </summary>
        public static bool exists
        {
            get
            {
                return (instance != null);
            }
        }
        public override void Awake()
        {          
            // A duplicate destroys its GameObject and returns before base.Awake, so it never
            // registers with MainController.
            if (instance != null && instance != this)
            {
                Debug.LogWarning("PlanObjectMain: there can only be one");
                Destroy(gameObject);
                return;
            }
            instance = this;

            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            SnapManager.snappingActiveChanged += UpdatePlanObjectMeasurementEnabled;
            // A static item takes priority; a configuration id of 0 means none, so nothing is
            // loaded.
            if (MainController.exists) { 
                var main = MainController.Instance;
                if (main.item != null)
                {

                    SetItem(main.item.Value);
                }
                else if (main.configurationId != 0)
                {

                    SetPlanObjectId(main.configurationId, main.contentEditable);
                }
            }
        }

        public override void Init() {            
            base.Init();                        
        }

        protected override void SetContentWhenStandalone()
        {

        }

        /// <summary>
        /// Clears the singleton only if it points at this instance.
        /// </summary>
        public override void Quit()
        {
            if (instance == this)
            {
                instance = null;
            }
            SnapManager.snappingActiveChanged -= UpdatePlanObjectMeasurementEnabled;
            base.Quit();
        }

        /// <summary>
        /// Component views go straight to ConfiguratorInterface.DeleteComponent; anything else is
        /// deleted by SelectionManager.
        /// </summary>
        public static void DeleteSelected()
        {
            Selectable selected = SelectionManager.selected;
            ComponentView cv = selected.GetComponent<ComponentView>();
            if (cv != null)
            {
                ConfiguratorInterface.DeleteComponent(cv.id);
            } else {
                SelectionManager.DeleteSelected();
            }
        }

        /// <summary>
        /// PreSetObject and PostSetObject bracket every load: the cache is prepared and old content
        /// cleared first, then the cache is cleared and the plan reported as loaded last.
        /// </summary>
        private void PreSetObject()
        {
            MainController.PrepareClearCache();
            ClearContent();
        }

        private void PostSetObject()
        {
            MainController.ClearCache();
            MainController.onUnityZenderiaPlanLoaded();
        }

        public void SetItem(ItemParameter item)
        {
            PreSetObject();

            objectEditable = true;
            var vm = new StaticObjectViewModel(item);
            // Isolation mode and the camera framing are set up afterwards in SetPlanObjectObject.
            var newObject = (ObjectView)vm.CreateViewObject(context, null);
            SetPlanObjectObject(newObject);

            PostSetObject();
        }

        /// <summary>
        /// The first-construction handler is attached before SetPlanObjectObject and removes itself
        /// when it fires, so it runs once per load.
        /// </summary>
        public void SetPlanObjectId(int configurationId, bool editable)
        {
            PreSetObject();

            objectEditable = editable;
            var vm = new ConfigurableObjectViewModel(configurationId);
            var newObject = (ObjectView)vm.CreateViewObject(context, null);
            ObjectViewConfigurable objectViewConfigurable = newObject.GetConfigurable();
            if (objectViewConfigurable != null)
            {
                objectViewConfigurable.firstConstruction += OnConfigurationFirstConstruction;
            }
            SetPlanObjectObject(newObject);

            PostSetObject();
        }

        /// <summary>
        /// Lets MainCamera react to bounds updates from now on; ClearContent turns this off again.
        /// </summary>
        private void OnConfigurationFirstConstruction()
        {
            var objectViewConfigurable = objectView.GetConfigurable();
            if (objectViewConfigurable != null)
            {
                objectViewConfigurable.firstConstruction -= OnConfigurationFirstConstruction;
            }

            MainCamera.Instance.triggerOnBoundsUpdate = true;
        }

        /// <summary>
        /// OnBoundsUpdate is called once directly so room size and editable state are right before
        /// the first event fires; the camera is placed instantly.
        /// </summary>
        private void SetPlanObjectObject(ObjectView newObject)
        {
            objectView = newObject;

            context.EnterIsolationMode(newObject);
            var bounds = objectView.boundsTarget;
            
            cameraController.SetBoundsTarget(bounds, true);            
            OnBoundsUpdate(bounds);
            bounds.boundsUpdate += OnBoundsUpdate;
            bounds.destroyed += OnPlanObjectDestroyed;

            UpdatePlanObjectMeasurementEnabled();
        }

        /// <summary>
        /// Removes the view model and view, unsubscribes from the old bounds, then leaves isolation
        /// mode and stops camera reactions to bounds changes.
        /// </summary>
        public override void ClearContent()
        {            
            if (objectView != null) {
                objectView.viewModel.RequestRemove();
                objectView.OnRemove();
                var bounds = objectView.boundsTarget;
                if (bounds != null)
                {
                    bounds.boundsUpdate -= OnBoundsUpdate;
                    bounds.destroyed -= OnPlanObjectDestroyed;
                    objectView = null;
                }
            }
            context.ExitIsolationMode();
            MainCamera.Instance.triggerOnBoundsUpdate = false;
        }
       
        /// <summary>
        /// Room size is half the largest of 2, width and height: bounds of 3.4 by 1.2 give 1.7,
        /// while anything up to 2 by 2 gives 1.
        /// </summary>
        private void OnBoundsUpdate(IBoundsTarget target)
        {
            if (objectView == null)
            {
                cameraController.Reset();
            } else
            {
                objectView.editable = objectEditable;
            }

            room.SetSize(Mathf.Max(2, target.width, target.height) / 2);
        }

        private void OnPlanObjectDestroyed(IBoundsTarget target)
        {
            target.destroyed -= OnPlanObjectDestroyed;
            objectView = null;
        }

        [Conditional("STANDALONE")]
        private void EnsureArModeButton()
        {
            
        }

        public override void OnComponentViewDragEnd(ComponentView comp, bool snapped)
        {
            base.OnComponentViewDragEnd(comp, snapped);

            ResetCameraFraming();

        }

        /// <summary>
        /// Measurements show only when nothing is selected and snapping is inactive; this runs
        /// after each load and on every snappingActiveChanged.
        /// </summary>
        private void UpdatePlanObjectMeasurementEnabled()
        {
            if (objectView != null)
            {
                objectView.measurementEnabled = SelectionManager.somethingSelected == false && !SnapManager.snappingActive;
            }
        }

        private void OnArModePressed()
        {
            
        }

        /// <summary>
        /// Snap bounds compare against the selected object if it is a bounds target, otherwise
        /// against the whole object; this is read before base clears the selection.
        /// </summary>
        public override void OnActivateDockHints(ComponentView component)
        {
            if (SnapManager.bounds != null)
            {
                IBoundsTarget otherBounds =
                        SelectionManager.somethingSelected ? SelectionManager.selected as IBoundsTarget : null;
                if (otherBounds == null)
                {
                    otherBounds = objectView.boundsTarget;
                }

                SnapManager.bounds.otherBoundsTarget = otherBounds;
            }

            base.OnActivateDockHints(component);
            
            ConfiguratorInterface.RequestPreviewGeometry(component, objectView.viewModel);
        }

        public override void OnDeactivateDockHints()
        {
            ResetCameraFraming();
        }

        /// <summary>
        /// Acts only in the object view and when the component view exists; the destroyed hook
        /// returns the camera to the whole object if the component disappears.
        /// </summary>
        public void FrameStaticComponent(int componentId)
        {
            ComponentView view;
            if (MainController.Instance.currentViewType == ViewType.Object && ConfiguratorInterface.TryGetComponentView(componentId, out view))
            {
                UnhookFramedComponent();
                framedComponent = view;
                view.destroyed += OnFramedComponentDestroyed;
                MainCamera.Instance.SetController(CameraController.CameraType.Planner, 0.5f);
                MainCamera.Instance.TriggerTween(0.5f);
                MainCamera.Instance.SetBoundsTarget(view);
            }
        }

        public void ClearFrameStatic()
        {
            UnhookFramedComponent();
            MainCamera.Instance.SetController(CameraController.CameraType.BoundsTarget, 0.5f);
            MainCamera.Instance.TriggerTween(0.5f);
            MainCamera.Instance.SetBoundsTarget(objectView.boundsTarget);
        }

        private void UnhookFramedComponent()
        {
            if (framedComponent != null)
            {
                framedComponent.destroyed -= OnFramedComponentDestroyed;
            }
        }

        /// <summary>
        /// Reframes on the whole object, ignoring any selection.
        /// </summary>
        private void OnFramedComponentDestroyed(IBoundsTarget target)
        {
            target.destroyed -= OnFramedComponentDestroyed;

            MainCamera.Instance.SetController(CameraController.CameraType.BoundsTarget, 0.5f);

            ResetCameraFraming(true);
        }

        /// <summary>
        /// Tweens over 0.5 seconds to the selected object's bounds if it has any and
        /// ignoreSelection is false, otherwise to the whole object.
        /// </summary>
        private void ResetCameraFraming(bool ignoreSelection = false)
        {

            MainCamera.Instance.TriggerTween(0.5f);
            IBoundsTarget bounds = objectView.boundsTarget;
            if (!ignoreSelection && SelectionManager.somethingSelected)
            {
                Selectable selectable = SelectionManager.selected;
                if (selectable.target is IBoundsTarget)
                {
                    bounds = (IBoundsTarget)selectable.target;
                }
            }
            MainCamera.Instance.SetBoundsTarget(bounds, false);
        }
    }
}
