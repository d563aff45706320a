/*
 * Abstract base for a scene's main behaviour. Awake registers the instance with MainController and
 * builds a Context; Start subscribes to SelectionManager events, reports the scene as loaded and
 * calls InitContext; Quit undoes the subscriptions and tears down the context. In between it turns
 * keyboard, click and selection callbacks into calls on SelectionManager, SnapManager,
 * ConfiguratorInterface and MainCamera. It also drives drags reported from outside through
 * ExternInputModule by feeding it pointer positions and button states. externId holds the
 * component being dragged this way and is positive only once such a drag has created one.
 */
using System.Diagnostics;
using Zenderia.Configurator;
using UnityEngine;
using UnityEngine.Events;

namespace Zenderia
{
    public abstract class AppMain : MonoBehaviour
    {
        protected Context context;        

        [SerializeField]
        protected bool _isVirtualReality;


        [SerializeField]
        protected GameObject[] deactivateInIsolationMode;

        protected IBoundsTarget boundsTarget;

        protected int externId = 0;
        protected bool planElementDragged = false;

        /// <summary>
        /// Reported to MainController once the scene has loaded.
        /// </summary>
        protected abstract ViewType sceneType { get; }

        public virtual void Awake()
        {
            MainController.Instance.RegisterNewAppMain(this);
            CreateContext();
        }

        protected virtual void Start()
        {
            SelectionManager.selectionChanged += OnSelectionChanged;
            SelectionManager.selectionImminent += OnSelectImminent;
            SelectionManager.selectionFailed += OnSelectFailed;

            CallLoadedCallback();
            InitContext();
        }

        protected virtual void Update()
        {
            // Delete or Backspace removes the selected component view unless it is the root.
            if (SelectionManager.somethingSelected)
            {
                if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace))
                {                    
                    MonoBehaviour cv = SelectionManager.selected.target;
                    if (cv is ComponentView)
                    {
                        ComponentView c = (ComponentView)cv;
                        if (!c.isRoot)
                        {
                            ConfiguratorInterface.RequestDeleteComponent(c.id);
                        }
                    }
                }
            }
        }

        public virtual void Init()
        {
        }

        protected virtual void CreateContext()
        {
            context = new Context(true, ViewType.None, ViewMode.FreePerspective, false);
        }

        protected virtual void InitContext()
        {
            
        }

        protected virtual void UninitContext()
        {
            context.Destroy();
        }

        protected virtual void SetContent()
        {
        }

        /// <summary>
        /// Because of [Conditional], calls to this method and its overrides are removed unless
        /// UNITY_EDITOR is defined.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        protected abstract void SetContentWhenStandalone();

        public void CallLoadedCallback()
        {           
            MainController.OnSceneLoaded(sceneType);
        }

        public abstract void ClearContent();

        public virtual void ApplicationDidReceiveMemoryWarning()
        {
        }

        public virtual void RevokeMemoryWarning()
        {
        }

        public virtual void SetCameraType(CameraController.CameraType type)
        {
            Debug.LogError("SetCameraType Not implemented");
        }

        public virtual void SetBoundsTarget(IBoundsTarget target, bool instant = true)
        {
            boundsTarget = target;
            MainCamera.Instance.SetBoundsTarget(target, instant);
        }

        public virtual Vector3 GetWorldPosition3d(Vector2 viewportPosition)
        {
            return MainCamera.Instance.camera.GetGroundPositionFromViewportPosition(viewportPosition);
        }

        protected void Exit()
        {            
            MainController.OnApplicationExit();
        }

        /// <summary>
        /// The configurator and snapping are reset before the context is torn down, and the
        /// handlers added in Start are removed so the SelectionManager events no longer reference
        /// this component. Destroy(this) removes only this component, not its GameObject.
        /// </summary>
        public virtual void Quit()
        {
            ConfiguratorInterface.Reset();
            SnapManager.Reset();

            SelectionManager.selectionChanged -= OnSelectionChanged;
            SelectionManager.selectionImminent -= OnSelectImminent;
            SelectionManager.selectionFailed -= OnSelectFailed;
            UninitContext();
            Destroy(this);
        }


        /// <summary>
        /// Starts a synthetic press: the selection is cleared and the input module gets the
        /// position and a button down. A component is created only if none is being dragged yet and
        /// a positive id is given.
        /// </summary>
        public virtual void ExternalDragStart(Vector2 mousePosition, int newExternId = 0)
        {
            SelectionManager.ClearSelection();
            var im = ExternInputModule.current;
            im.SetExternInputEnabled(true);

            var input = im.externInput;
            input.SetMousePosition(mousePosition);
            input.SetButtonDown(true);

            if (externId <= 0 && newExternId > 0)
            {
                ComponentView cv = AssignExternDragAction(newExternId, ref mousePosition, MainCamera.Instance.camera);
                if (cv != null)
                {
                    im.SetTarget(cv.gameObject);
                }
            }
        }

        /// <summary>
        /// Moves the synthetic pointer; if Start had no id, the first update with a positive id
        /// still creates the dragged component.
        /// </summary>
        public virtual void ExternalDragUpdate(Vector2 mousePosition, int newExternId = 0)
        {
            var im = ExternInputModule.current;
            var input = im.externInput;
            
            input.SetMousePosition(mousePosition);

            if (externId <= 0 && newExternId > 0)
            {
                ComponentView cv = AssignExternDragAction(newExternId, ref mousePosition, MainCamera.Instance.camera);
                if (cv != null)
                {
                    im.SetTarget(cv.gameObject);
                }
            }
        }

        /// <summary>
        /// Releases the synthetic button and detaches the input target, then settles the dragged
        /// component: highlighting goes off, a non-root component without a parent is deleted, one
        /// with a parent refreshes that parent's sub-highlighter, and it stays interactive only in
        /// isolation mode. externId goes back to 0 for the next drag.
        /// </summary>
        public virtual void ExternalDragEnd(Vector2 mousePosition, int newExternId = 0)
        {
            var im = ExternInputModule.current;
            var input = im.externInput;

            input.SetMousePosition(mousePosition);
            input.SetButtonDown(false);

            if (externId <= 0 && newExternId > 0)
            {
                ComponentView cv = AssignExternDragAction(newExternId, ref mousePosition, MainCamera.Instance.camera);
                if (cv != null)
                {
                    im.SetTarget(cv.gameObject);
                }
            }

            im.UnsetTarget();

            ComponentView draggedComp;
            if (externId > 0 && ConfiguratorInterface.TryGetComponentView(externId, out draggedComp))
            {
                draggedComp.SetHighlighting(false);
                if(! draggedComp.isRoot)
                {
                    if (draggedComp.parentComponent == null) {
                        ConfiguratorInterface.RequestDeleteComponent(externId);
                    }
                    else
                    {
                        draggedComp.parentComponent.UpdateSubHighlighter();
                    }
                }
                draggedComp.interactive = context.isolationMode;
            }

            im.SetExternInputEnabled(false);
            externId = 0;
        }
        
        /// <summary>
        /// Asks the configurator to construct the component, then looks up its view. externId is
        /// set only when the view is found, so a failed lookup lets the next drag call try again.
        /// The view is placed 5 units in front of the camera under the pointer, since
        /// ScreenToWorldPoint reads z as distance from the camera.
        /// </summary>
        protected virtual ComponentView AssignExternDragAction(int newExternId, ref Vector2 mousePosition, Camera camera)
        {
            if (newExternId > 0 && newExternId != externId)
            {
                ConfiguratorInterface.RequestPlanComponentConstruction(newExternId);

                ComponentView draggedComp;
                if (ConfiguratorInterface.TryGetComponentView(newExternId, out draggedComp))
                {
                    externId = newExternId;
                    draggedComp.EnableDrag(true);
                    draggedComp.interactive = true;
                    draggedComp.SetDragPlaneDirty();

                    Vector3 mousePos3D = mousePosition;
                    mousePos3D.z = 5f;//offset from camera
                    mousePos3D = camera.ScreenToWorldPoint(mousePos3D);
                    draggedComp.transform.position = mousePos3D;
                    
                    if (Highlighter.somethingHighlighted) {                        
                        draggedComp.SetHighlighting(true);
                    }
                }
                return draggedComp;
            }
            return null;
        }

        public virtual void OnClickEmptySpaceImminent()
        {
        }

        public virtual void OnClickGroundImminent(Vector2 position)
        {
        }

        /// <summary>
        /// Ignored while a component is being dragged; a click that aborts snapping leaves the
        /// selection unchanged.
        /// </summary>
        public virtual void OnClickEmptySpace()
        {
            if (ComponentView.draggedComponent == null) { /* has had click action for component? -> no action*/
                if (SnapManager.AbortSnapping() == false)
                {
                    SelectionManager.ClearSelection();
                }
            }
        }

        public virtual void OnDoubleClickEmptySpace()
        {
            MainCamera.Instance.Reset();
        }

        public virtual void OnClickGround(Vector2 position)
        {
            OnClickEmptySpace();
        }

        public virtual void OnDoubleClickGround(Vector2 position)
        {
            MainCamera.Instance.Reset();
        }

        public virtual void OnCameraDrag()
        {
        }

        /// <summary>
        /// Returns false only when the same object is already selected. If snapping gets aborted,
        /// the request fails through SelectFailed but still returns true.
        /// </summary>
        public virtual bool OnRequestSelection(Selectable newSelection)
        {
            if (SnapManager.AbortSnapping())
            {
                newSelection.SelectFailed();
            }
            else
            {
                if (newSelection == SelectionManager.selected)
                {
                    return false;
                }
                SelectionManager.RequestSelection(newSelection);
            }
            return true;
        }

        protected virtual void OnSelectImminent(Selectable obj)
        {
        }

        protected virtual void OnSelectFailed(Selectable obj)
        {
        }

        protected virtual void OnSelectionChanged()
        {
        }

        /// <summary>
        /// Pressing Shift switches all planner snapping off and releasing it switches snapping back
        /// on; returns true on the frame either change happens.
        /// </summary>
        protected bool CheckSnappingActivity()
        {
            if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
            {
                Zenderia.Planner.PlannerInterface.deactivateAllSnappingActivity();

                return true;
            }
            if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
            {
                Zenderia.Planner.PlannerInterface.reactivateAllSnappingActivity();

                return true;
            }
            return false;
        }

        public virtual void OnComponentViewDragEnd(ComponentView comp, bool snapped)
        {
            SnapManager.DeactivateSnapping();
        }

        public virtual void OnActivateDockHints(ComponentView component)
        {
            SelectionManager.ClearSelection();
        }

        /// <summary>
        /// Tweens the camera over 0.5 seconds to the snap bounds, when there are any.
        /// </summary>
        public void OnPreviewConstructionDone(int componentId)
        {
            if (SnapManager.bounds != null)
            {
                MainCamera.Instance.TriggerTween(0.5f);
                MainCamera.Instance.SetBoundsTarget(SnapManager.bounds, false);
            }
        }

        public virtual void OnDeactivateDockHints()
        {
        }

        public virtual void OnPlanElementDragStart()
        {
            Zenderia.Planner.PlannerInterface.reactivateAllSnappingActivity();
            planElementDragged = true;
        }

        /// <summary>
        /// Ends the planner interaction before clearing the flag and reapplying the plan bounds.
        /// </summary>
        public virtual void OnPlanElementDragEnd()
        {
            Zenderia.Planner.PlannerInterface.endInteraction();
            planElementDragged = false;

            Zenderia.Planner.PlannerInterface.planViewModel.ApplyBounds();
        }
    }
}
