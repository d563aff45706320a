// Stand-in for Unity's GraphicRaycaster: the screen point against the rects of its canvas's graphics, topmost first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        protected GraphicRaycaster() { }

        Canvas canvas => GetComponent<Canvas>();

        public override Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
                    return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override int sortOrderPriority => canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;
        public override int renderOrderPriority => canvas.renderMode == RenderMode.ScreenSpaceOverlay ? 0 : base.renderOrderPriority;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            var cam = eventCamera;
            var pos = eventData.position;
            Vector2 view = cam == null ? new Vector2(pos.x / Screen.width, pos.y / Screen.height) : (Vector2)cam.ScreenToViewportPoint(pos);
            if (view.x < 0 || view.x > 1 || view.y < 0 || view.y > 1) return;
            var graphics = c.GetComponentsInChildren<Graphic>();
            var hits = new List<(Graphic g, int depth)>();
            for (int i = 0; i < graphics.Length; i++)
            {
                var g = graphics[i];
                if (g.canvas != c || !g.raycastTarget || !RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, pos, cam)
                    || (cam != null && cam.WorldToScreenPoint(g.rectTransform.position).z > cam.farClipPlane)
                    || !CanvasGroup.Allows(g.transform, group => group.blocksRaycasts) || !g.Raycast(pos, cam))
                    continue;
                hits.Add((g, i));
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            var ray = cam != null ? cam.ScreenPointToRay(pos) : default;
            foreach (var (g, depth) in hits)
            {
                float distance = 0;
                if (cam != null && c.renderMode != RenderMode.ScreenSpaceOverlay)
                {
                    var t = g.transform;
                    distance = Vector3.Dot(t.forward, t.position - cam.transform.position) / Vector3.Dot(t.forward, ray.direction);
                    if (distance < 0) continue;
                }
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, distance = distance, screenPosition = pos,
                    index = resultAppendList.Count, depth = depth, sortingOrder = c.sortingOrder
                });
            }
        }
    }
}
