// Stand-in for EventSystem: runs its input module, gathers the hits of all raycasters best first, keeps the selected object.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();
        bool changingSelection;

        // The first one enabled.
        public static EventSystem current => enabledSystems.Count > 0 ? enabledSystems[0] : null;

        public int pixelDragThreshold { get; set; } = 10;
        public BaseInputModule currentInputModule { get; private set; }
        internal GameObject selected { get; private set; }

        // The old object hears of its deselection, the new one of its selection; a change asked for meanwhile (by
        // those handlers) is dropped.
        internal void Select(GameObject go, BaseEventData eventData = null)
        {
            if (changingSelection || go == selected) return;
            changingSelection = true;
            eventData ??= new BaseEventData(this);
            ExecuteEvents.Execute(selected, eventData, ExecuteEvents.deselectHandler);
            selected = go;
            ExecuteEvents.Execute(go, eventData, ExecuteEvents.selectHandler);
            changingSelection = false;
        }

        // Each active raycaster lists its hits in its own order (a canvas topmost first, a camera ray nearest first).
        // The lists are merged: hits of raycasters with a higher sortOrderPriority, then renderOrderPriority, come
        // first; among raycasters that rank alike the nearer hit does (the catch-all GlobalRaycaster, at the
        // greatest distance, last), at equal distance the earlier raycaster's.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var lists = new List<List<RaycastResult>>();
            foreach (var raycaster in BaseRaycaster.enabledRaycasters.ToArray())
            {
                if (raycaster == null || !raycaster.IsActive()) continue;
                var hits = new List<RaycastResult>();
                raycaster.Raycast(eventData, hits);
                if (hits.Count > 0) lists.Add(hits);
            }
            raycastResults.Clear();
            while (lists.Count > 0)
            {
                var best = lists[0];
                foreach (var list in lists)
                    if (Before(list[0], best[0])) best = list;
                raycastResults.Add(best[0]);
                best.RemoveAt(0);
                if (best.Count == 0) lists.Remove(best);
            }
        }

        static bool Before(RaycastResult a, RaycastResult b)
        {
            BaseRaycaster x = a.module, y = b.module;
            if (x.sortOrderPriority != y.sortOrderPriority) return x.sortOrderPriority > y.sortOrderPriority;
            if (x.renderOrderPriority != y.renderOrderPriority) return x.renderOrderPriority > y.renderOrderPriority;
            return a.distance < b.distance;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledSystems.Add(this);
        }

        protected override void OnDisable()
        {
            enabledSystems.Remove(this);
            base.OnDisable();
        }

        // The first active input module here becomes current in one frame and processes the input from the next on.
        void Update()
        {
            if (current != this) return;
            var module = GetComponents<BaseInputModule>().FirstOrDefault(m => m.IsActive());
            if (module != currentInputModule) currentInputModule = module;
            else if (module != null) module.Process();
        }
    }
}
