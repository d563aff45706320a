// Stand-in for EventTrigger: the pointer and drag events the scene data wires to the scripts, passed on with the event.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Each handler invokes every entry of its event type in list order; PointerDown is 0 here but
    /// 2 in Unity's larger enum.
    /// </summary>
    public enum EventTriggerType { PointerDown, PointerUp, BeginDrag, Drag, EndDrag }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();

        void Fire(EventTriggerType type, BaseEventData eventData)
        {
            foreach (var entry in triggers)
                if (entry.eventID == type) entry.callback?.Invoke(eventData);
        }

        public void OnPointerDown(PointerEventData eventData) => Fire(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Fire(EventTriggerType.PointerUp, eventData);
        public void OnBeginDrag(PointerEventData eventData) => Fire(EventTriggerType.BeginDrag, eventData);
        public void OnDrag(PointerEventData eventData) => Fire(EventTriggerType.Drag, eventData);
        public void OnEndDrag(PointerEventData eventData) => Fire(EventTriggerType.EndDrag, eventData);
    }
}
