// Stand-in for GraphicRaycaster: the graphics of its canvas whose rect holds the screen point, topmost first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        Canvas canvas => GetComponent<Canvas>();

        bool Overlay => canvas.renderMode == RenderMode.ScreenSpaceOverlay;

        // None for an overlay (nor in camera mode without a camera); in world space the canvas's camera or the main one.
        public override Camera eventCamera
        {
            get
            {
                if (Overlay) return null;
                var c = canvas;
                var own = c.worldCamera != null ? c.worldCamera : null;
                return own == null && c.renderMode == RenderMode.WorldSpace ? Camera.main : own;
            }
        }

        // An overlay ranks by its canvas's sortingOrder, and above the raycasters that see through a camera.
        public override int sortOrderPriority => Overlay ? canvas.sortingOrder : base.sortOrderPriority;
        public override int renderOrderPriority => Overlay ? 0 : base.renderOrderPriority;

        // Later graphics are drawn over earlier ones, so the hits go from the last in the hierarchy up. Seen through a
        // camera, a hit's distance is along the ray to the graphic's plane; graphics behind the camera or beyond its
        // far plane are missed.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            var cam = eventCamera;
            var pos = eventData.position;
            var view = cam == null ? new Vector2(pos.x / Screen.width, pos.y / Screen.height) : (Vector2)cam.ScreenToViewportPoint(pos);
            if (view.x < 0 || view.x > 1 || view.y < 0 || view.y > 1) return;
            var ray = cam != null ? cam.ScreenPointToRay(pos) : default;
            var graphics = c.GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                var g = graphics[i];
                if (g.canvas != c || !g.raycastTarget || !RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, pos, cam)
                    || !CanvasGroup.Allows(g.transform, group => group.blocksRaycasts) || !g.Raycast(pos, cam))
                    continue;
                float distance = 0;
                if (cam != null)
                {
                    var t = g.transform;
                    if (cam.WorldToScreenPoint(t.position).z > cam.farClipPlane) continue;
                    distance = Vector3.Dot(t.forward, t.position - cam.transform.position) / Vector3.Dot(t.forward, ray.direction);
                    if (distance < 0) continue;
                }
                resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, module = this, distance = distance });
            }
        }
    }
}
