// Stand-in for the input modules: BaseInputModule (the input read, the event system served) and
// StandaloneInputModule (the fingers while any touch the screen, else the mouse with its left button).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        // The list a module raycasts into.
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        // Read instead of the own input while set.
        protected BaseInput m_InputOverride;
        BaseInput ownInput;

        // Known from OnEnable on.
        protected EventSystem eventSystem { get; private set; }

        // The override if set, else the plain BaseInput on this object (added when missing).
        public BaseInput input
        {
            get
            {
                if (m_InputOverride != null) return m_InputOverride;
                if (ownInput == null)
                    ownInput = GetComponents<BaseInput>().FirstOrDefault(i => i.GetType() == typeof(BaseInput)) ?? gameObject.AddComponent<BaseInput>();
                return ownInput;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            eventSystem = GetComponent<EventSystem>();
        }

        public abstract void Process();
    }

    public class StandaloneInputModule : BaseInputModule
    {
        PointerEventData mouse;
        readonly Dictionary<int, PointerEventData> fingers = new Dictionary<int, PointerEventData>();

        public float repeatDelay { get; set; } = 0.5f;

        public override void Process()
        {
            if (input.touchCount > 0) ProcessFingers();
            else if (input.mousePresent) ProcessMouse();
        }

        void ProcessMouse()
        {
            if (mouse == null) mouse = new PointerEventData(eventSystem) { position = input.mousePosition };
            Step(mouse, input.mousePosition, input.GetMouseButtonDown(0), input.GetMouseButtonUp(0));
            Hover(mouse, mouse.pointerCurrentRaycast.gameObject);
            Drag(mouse);
        }

        // A finger is a pointer from the frame it goes down to the one it lifts, when it leaves what it hovered.
        void ProcessFingers()
        {
            for (int i = 0; i < input.touchCount; i++)
            {
                var touch = input.GetTouch(i);
                if (!fingers.TryGetValue(touch.fingerId, out var finger))
                    fingers[touch.fingerId] = finger = new PointerEventData(eventSystem) { pointerId = touch.fingerId, position = touch.position };
                bool lifted = touch.phase is TouchPhase.Ended or TouchPhase.Canceled;
                Step(finger, touch.position, touch.phase == TouchPhase.Began, lifted);
                if (lifted)
                {
                    Hover(finger, null);
                    fingers.Remove(touch.fingerId);
                    continue;
                }
                Hover(finger, finger.pointerCurrentRaycast.gameObject);
                Drag(finger);
            }
        }

        // Moves the pointer, finds the first hit under it, then handles the button going down or up.
        void Step(PointerEventData p, Vector2 position, bool down, bool up)
        {
            p.delta = position - p.position;
            p.position = position;
            eventSystem.RaycastAll(p, m_RaycastResultCache);
            p.pointerCurrentRaycast = m_RaycastResultCache.FirstOrDefault(r => r.gameObject != null);
            m_RaycastResultCache.Clear();
            if (down) Press(p);
            if (up) Release(p);
        }

        // Pointer down goes to the nearest object (the hit or a parent) that takes it, else the press is the nearest
        // click taker's. A press anywhere but on the selected object first clears the selection. The same object
        // pressed again within 0.3 s of the last press counts one click more.
        void Press(PointerEventData p)
        {
            var hit = p.pointerCurrentRaycast.gameObject;
            p.delta = Vector2.zero;
            p.dragging = false;
            p.clickable = true;
            p.pressedAt = p.position;
            p.pointerPressRaycast = p.pointerCurrentRaycast;
            if (ExecuteEvents.Taker<ISelectHandler>(hit) != eventSystem.selected) eventSystem.Select(null, p);

            var pressed = ExecuteEvents.Taker<IPointerDownHandler>(hit);
            ExecuteEvents.Execute(pressed, p, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.Taker<IPointerClickHandler>(hit);
            float now = Time.unscaledTime;
            p.clickCount = pressed == p.lastPressed && now - p.pressedTime < 0.3f ? p.clickCount + 1 : 1;
            p.pressedTime = now;
            p.pressed = pressed;
            if (pressed != null) p.lastPressed = pressed;
            p.dragTarget = ExecuteEvents.Taker<IDragHandler>(hit);
        }

        // Pointer up to the pressed object, a click if it is still the click taker under the pointer, the end of a
        // drag. Released over another object than hovered, the pointer leaves all it hovered and enters anew.
        void Release(PointerEventData p)
        {
            var hit = p.pointerCurrentRaycast.gameObject;
            ExecuteEvents.Execute(p.pressed, p, ExecuteEvents.pointerUpHandler);
            if (p.clickable && p.pressed == ExecuteEvents.Taker<IPointerClickHandler>(hit))
                ExecuteEvents.Execute(p.pressed, p, ExecuteEvents.pointerClickHandler);
            p.clickable = false;
            p.pressed = null;
            if (p.dragging) ExecuteEvents.Execute(p.dragTarget, p, ExecuteEvents.endDragHandler);
            p.dragging = false;
            p.dragTarget = null;
            if (hit != p.hoverTarget)
            {
                Hover(p, null);
                Hover(p, hit);
            }
        }

        // The target and its parents are hovered: the objects no longer hovered hear of the exit (lowest first), then
        // the newly hovered of the enter. With no target before (or a destroyed one), all is left and entered anew.
        static void Hover(PointerEventData p, GameObject target)
        {
            if (target != null && target == p.hoverTarget) return;
            var now = new List<GameObject>();
            for (var t = target == null ? null : target.transform; t != null; t = t.parent) now.Add(t.gameObject);
            bool anew = p.hoverTarget == null;
            foreach (var go in p.hovered)
                if (anew || !now.Contains(go)) ExecuteEvents.Execute(go, p, ExecuteEvents.pointerExitHandler);
            foreach (var go in now)
                if (anew || !p.hovered.Contains(go)) ExecuteEvents.Execute(go, p, ExecuteEvents.pointerEnterHandler);
            p.hovered = now;
            p.hoverTarget = target;
        }

        // A drag starts once the pointer moved pixelDragThreshold from where it went down. While it drags, each move
        // is a drag event; a pressed object that is not the one dragged gets its pointer up and no click.
        void Drag(PointerEventData p)
        {
            if (p.delta.sqrMagnitude == 0 || p.dragTarget == null) return;
            int threshold = eventSystem.pixelDragThreshold;
            if (!p.dragging && (p.pressedAt - p.position).sqrMagnitude >= threshold * threshold)
            {
                ExecuteEvents.Execute(p.dragTarget, p, ExecuteEvents.beginDragHandler);
                p.dragging = true;
            }
            if (!p.dragging) return;
            if (p.pressed != p.dragTarget)
            {
                ExecuteEvents.Execute(p.pressed, p, ExecuteEvents.pointerUpHandler);
                p.clickable = false;
                p.pressed = null;
            }
            ExecuteEvents.Execute(p.dragTarget, p, ExecuteEvents.dragHandler);
        }
    }
}
