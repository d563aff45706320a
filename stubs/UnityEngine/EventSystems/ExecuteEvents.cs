// Stand-in for ExecuteEvents: an event sent to the handlers on one GameObject, and the search up the parents for
// the nearest object that takes an event.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public static Action<IPointerEnterHandler, BaseEventData> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static Action<IPointerExitHandler, BaseEventData> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static Action<IPointerDownHandler, BaseEventData> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static Action<IPointerUpHandler, BaseEventData> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static Action<IPointerClickHandler, BaseEventData> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static Action<IBeginDragHandler, BaseEventData> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static Action<IDragHandler, BaseEventData> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
        public static Action<IEndDragHandler, BaseEventData> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);
        public static Action<ISelectHandler, BaseEventData> selectHandler { get; } = (h, e) => h.OnSelect(e);
        public static Action<IDeselectHandler, BaseEventData> deselectHandler { get; } = (h, e) => h.OnDeselect(e);

        // The components of an active object that take T (a Behaviour only while enabled).
        static List<T> HandlersOn<T>(GameObject go) =>
            go == null || !go.activeInHierarchy ? new List<T>()
            : go.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OfType<T>().ToList();

        // Calls every handler of the target (one that throws is logged); whether there was any.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, Action<T, BaseEventData> send) where T : IEventSystemHandler
        {
            var handlers = HandlersOn<T>(target);
            foreach (var h in handlers)
            {
                try { send(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        // The object itself or its nearest parent that takes T; null if none does.
        internal static GameObject Taker<T>(GameObject go) where T : IEventSystemHandler
        {
            for (var t = go == null ? null : go.transform; t != null; t = t.parent)
                if (HandlersOn<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }
    }
}
