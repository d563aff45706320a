// Stand-in for the event data: BaseEventData (the event system behind an event), PointerEventData (one pointer as
// the input module follows it) and RaycastResult (one hit).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        readonly EventSystem system;

        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }

        public BaseInputModule currentInputModule => system.currentInputModule;

        // Setting it selects the object.
        public GameObject selectedObject
        {
            get => system.selected;
            set => system.Select(value, this);
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        // The finger's id; -1 for the mouse.
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        // The hit where the button went down, and its camera.
        public RaycastResult pointerPressRaycast { get; set; }
        public Camera pressEventCamera => pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera;
        public int clickCount { get; set; }
        public bool dragging { get; set; }

        // The input module's record: what is hovered (the object under the pointer, then its parents), what the
        // press went to, what it drags, where and when the button went down.
        internal GameObject hoverTarget, pressed, lastPressed, dragTarget;
        internal List<GameObject> hovered = new List<GameObject>();
        internal bool clickable;
        internal Vector2 pressedAt;
        internal float pressedTime;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        // Set by the scripts' raycasters; the event system orders hits without them.
        public int depth;
        public int index;
    }
}
