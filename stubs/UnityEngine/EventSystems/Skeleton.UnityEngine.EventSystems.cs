// SKELETON generated from the API survey; to be replaced by real code
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
namespace UnityEngine.EventSystems
{
    public partial class BaseEventData : AbstractEventData
    {
        public BaseInputModule currentInputModule { get; }
        public GameObject selectedObject { get; set; }
    }

    public partial class BaseInput : UIBehaviour
    {
        public virtual Vector2 compositionCursorPos { get; set; }
        public virtual bool GetMouseButton(int button) => throw null;
        public virtual bool GetMouseButtonDown(int button) => throw null;
        public virtual bool GetMouseButtonUp(int button) => throw null;
        public virtual Vector2 mousePosition { get; }
        public virtual bool mousePresent { get; }
        public virtual int touchCount { get; }
        public virtual bool touchSupported { get; }
    }

    public abstract partial class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get; }
        public BaseInput input { get; }
        protected BaseInput m_InputOverride;
        protected List<RaycastResult> m_RaycastResultCache;
    }

    public abstract partial class BaseRaycaster : UIBehaviour
    {
        public abstract Camera eventCamera { get; }
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public virtual int renderOrderPriority { get; }
        public virtual int sortOrderPriority { get; }
    }

    public partial class EventSystem : UIBehaviour
    {
        public BaseInputModule currentInputModule { get; }
        public int pixelDragThreshold { get; set; }
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => throw null;
    }

    public static partial class ExecuteEvents
    {
        public static ExecuteEvents.EventFunction<IBeginDragHandler> beginDragHandler { get; }
        public static ExecuteEvents.EventFunction<IDragHandler> dragHandler { get; }
        public static ExecuteEvents.EventFunction<IEndDragHandler> endDragHandler { get; }
        public static bool Execute<T>(GameObject target, BaseEventData eventData, ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler => throw null;
        public static ExecuteEvents.EventFunction<IPointerEnterHandler> pointerEnterHandler { get; }
        public static ExecuteEvents.EventFunction<IPointerExitHandler> pointerExitHandler { get; }
    }

    public partial interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public partial interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public partial interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public partial interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public partial interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public partial interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public partial interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public partial interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public partial class PhysicsRaycaster : BaseRaycaster
    {
        public LayerMask eventMask { get; set; }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public int clickCount { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public int pointerId { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; }
    }

    public partial struct RaycastResult
    {
        public int depth;
        public float distance;
        public GameObject gameObject { get; set; }
        public float index;
        public BaseRaycaster module;
    }

    public partial class StandaloneInputModule : PointerInputModule
    {
        public override void Process() => throw null;
        public float repeatDelay { get; set; }
    }

    public abstract partial class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() => throw null;
        public virtual bool IsActive() => throw null;
        protected virtual void OnDestroy() => throw null;
        protected virtual void OnDisable() => throw null;
        protected virtual void OnEnable() => throw null;
        protected virtual void OnRectTransformDimensionsChange() => throw null;
    }
}
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public abstract class AbstractEventData { }
    public abstract class PointerInputModule : BaseInputModule { }
    public static partial class ExecuteEvents { public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData); }
    public abstract partial class BaseInputModule { public abstract void Process(); }
    public partial class PhysicsRaycaster { public override Camera eventCamera => throw null; public override void Raycast(PointerEventData eventData, System.Collections.Generic.List<RaycastResult> resultAppendList) => throw null; }
}
