// Stand-in for Unity's RectTransform: a rect laid out in its parent's rect, with anchoredPosition mapped to localPosition.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => m_AnchorMin; set => Edit(() => m_AnchorMin = value); }
        public Vector2 anchorMax { get => m_AnchorMax; set => Edit(() => m_AnchorMax = value); }
        public Vector2 sizeDelta { get => m_SizeDelta; set => Edit(() => m_SizeDelta = value); }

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
            var size = Vector2.Scale(p.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
            return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
        }

        Vector2 AnchorPoint(Rect p) => p.position + Vector2.Scale(p.size, m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot));

        void Edit(System.Action change)
        {
            var p = ParentRect();
            var old = RectIn(p);
            change();
            Changed(old, RectIn(p));
        }

        // Sets the whole layout at once (a root canvas over the screen).
        internal void SetLayout(Vector2 anchor, Vector2 sizeDelta, Vector2 pivot) =>
            Edit(() => { m_AnchorMin = m_AnchorMax = anchor; m_SizeDelta = sizeDelta; m_Pivot = pivot; });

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
        // Without a camera the screen point is a ray along +z (screen space overlay), else the camera's ray.
        static Ray ScreenPointToRay(Camera cam, Vector2 screenPos) =>
            cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);

        static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            var ray = ScreenPointToRay(cam, screenPoint);
            float dist;
            if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(ray, out dist)) return false;
            worldPoint = ray.GetPoint(dist);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var r = rect.rect;
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && r.Contains(local);
        }
    }

    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
    }

    [System.Flags]
    public enum DrivenTransformProperties { Anchors = 3840, SizeDelta = 12288 }
}
