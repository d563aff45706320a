// Stand-in for Unity's RectTransform: a rect laid out in its parent's rect, with anchoredPosition mapped to localPosition.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        // The anchors' corners in fractions of the parent's rect, the size beyond the anchors' rect, the pivot in
        // fractions of the own rect.
        Vector2 min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f), extra = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => min; set => Edit(() => min = value); }
        public Vector2 anchorMax { get => max; set => Edit(() => max = value); }
        public Vector2 sizeDelta { get => extra; set => Edit(() => extra = value); }

        // The pivot's position relative to the anchor reference point (the anchors' rect lerped by the pivot). The
        // transform keeps (anchoredPosition, z); the local position follows the parent's rect.
        public Vector2 anchoredPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        internal override Vector3 GetLocalPosition() => m_LocalPosition + (Vector3)AnchorPoint(ParentRect());
        internal override void SetLocalPosition(Vector3 value) => m_LocalPosition = value - (Vector3)AnchorPoint(ParentRect());

        // The old rect is unknown: every rect below counts as changed.
        internal override void OnParentChanged() => Changed(new Rect(0, 0, float.NaN, float.NaN), rect);

        public Rect rect
        {
            get
            {
                var canvas = parent is RectTransform ? null : GetComponent<Canvas>();
                if (canvas != null) canvas.Layout();
                return RectIn(ParentRect());
            }
        }

        Rect ParentRect() => parent is RectTransform p ? p.rect : default;

        Rect RectIn(Rect p)
        {
            var size = Vector2.Scale(p.size, max - min) + extra;
            return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
        }

        Vector2 AnchorPoint(Rect p) => p.position + Vector2.Scale(p.size, min + Vector2.Scale(max - min, pivot));

        void Edit(System.Action change)
        {
            var p = ParentRect();
            var old = RectIn(p);
            change();
            Changed(old, RectIn(p));
        }

        // Sets the whole layout at once (a root canvas over the screen).
        internal void SetLayout(Vector2 anchor, Vector2 size, Vector2 center) =>
            Edit(() => { min = max = anchor; extra = size; pivot = center; });

        // The components on this rect and on every rect below whose rect changed hear of their new dimensions.
        void Changed(Rect old, Rect now)
        {
            if (old.position == now.position && old.size == now.size) return;
            foreach (Transform c in this)
                if (c is RectTransform r) r.Changed(r.RectIn(old), r.RectIn(now));
            foreach (var b in GetComponents<UIBehaviour>())
                b.RectTransformDimensionsChanged();
        }
    }

    public static class RectTransformUtility
    {
        // The screen point on the rect's plane, in the rect's local space: along the camera's ray, or without a camera
        // (an overlay, laid out in screen pixels) straight along z.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            var plane = new Plane(rect.rotation * Vector3.forward, rect.position);
            var world = new Vector3(screenPoint.x, screenPoint.y, 0);
            if (cam != null)
            {
                var ray = cam.ScreenPointToRay(screenPoint);
                if (!plane.Raycast(ray, out float along)) return false;
                world = ray.GetPoint(along);
            }
            else
            {
                var n = plane.normal;
                if (Mathf.Approximately(n.z, 0)) return false;
                world.z = -(Vector3.Dot(n, world) + plane.distance) / n.z;
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        internal static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var area = rect.rect; // read first: it lays out the root canvas, which may move the rect
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && area.Contains(local);
        }
    }

    // The scripts' layout controllers mark what they drive; nothing here holds it.
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
    }

    [System.Flags]
    public enum DrivenTransformProperties { Anchors = 1, SizeDelta = 2 }
}
