// Stand-in for Unity's Canvas and CanvasGroup: a root screen-space canvas lays its RectTransform over the screen or camera.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        RenderMode mode;
        Camera cam;
        float distance = 100;
        float scale = 1;
        int laidOutIn = -1;

        // A change of these lays the canvas out again.
        public RenderMode renderMode { get => mode; set { mode = value; laidOutIn = -1; } }
        public Camera worldCamera { get => cam; set { cam = value; laidOutIn = -1; } }
        public float planeDistance { get => distance; set { distance = value; laidOutIn = -1; } }
        internal float scaleFactor { get => scale; set { scale = value; laidOutIn = -1; } }

        public int sortingOrder { get; set; }

        // No canvas above it.
        bool IsRoot()
        {
            for (var t = transform.parent; t != null; t = t.parent)
                if (t.GetComponent<Canvas>() != null) return false;
            return true;
        }

        void LateUpdate() => Layout();

        // A root screen-space canvas covers the screen (overlay: in pixels) or the camera's view at planeDistance,
        // its rect sized screen / scaleFactor. Done once a frame (when its rect is first read, or in LateUpdate)
        // and again after a change of its settings.
        internal void Layout()
        {
            if (laidOutIn == Time.frameCount) return;
            laidOutIn = Time.frameCount;
            var rt = transform as RectTransform;
            if (rt == null || mode == RenderMode.WorldSpace || !IsRoot()) return;
            var seenBy = mode == RenderMode.ScreenSpaceCamera ? cam : null;
            Vector2 pixels = seenBy != null ? seenBy.pixelRect.size : new Vector2(Screen.width, Screen.height);
            Vector3 position = pixels / 2;
            var rotation = Quaternion.identity;
            float size = scale;
            if (seenBy != null)
            {
                var ct = seenBy.transform;
                position = ct.position + ct.forward * distance;
                rotation = ct.rotation;
                float height = seenBy.orthographic ? 2 * seenBy.orthographicSize : 2 * distance * Mathf.Tan(seenBy.fieldOfView * 0.5f * Mathf.Deg2Rad);
                size = height * scale / pixels.y;
            }
            if (rt.position != position) rt.position = position;
            if (Quaternion.Angle(rt.rotation, rotation) > 1e-3f) rt.rotation = rotation;
            if (rt.localScale != Vector3.one * size) rt.localScale = Vector3.one * size;
            rt.SetLayout(Vector2.zero, pixels / scale, new Vector2(0.5f, 0.5f));
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;

        // Whether every enabled group on t and its parents allows it.
        internal static bool Allows(Transform t, System.Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !allows(g)) return false;
            return true;
        }
    }
}
