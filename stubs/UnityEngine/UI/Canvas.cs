// Stand-in for Unity's Canvas and CanvasGroup: a root screen-space canvas lays its RectTransform over the screen or camera.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] Camera m_Camera;
        [SerializeField] float m_PlaneDistance = 100;
        [SerializeField] int m_SortingOrder;
        float m_ScaleFactor = 1;
        int m_LaidOut = -1;

        public RenderMode renderMode { get => m_RenderMode; set { m_RenderMode = value; m_LaidOut = -1; } }
        public Camera worldCamera { get => m_Camera; set { m_Camera = value; m_LaidOut = -1; } }
        public float planeDistance { get => m_PlaneDistance; set { m_PlaneDistance = value; m_LaidOut = -1; } }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = value; m_LaidOut = -1; } }

        // The outermost canvas among this one and its parents.
        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        void LateUpdate() => Layout();

        // A root screen-space canvas covers the screen (overlay: in pixels) or the camera's view at planeDistance,
        // its rect sized screen / scaleFactor. Done once a frame (when its rect is first read, or in LateUpdate)
        // and again after a change of its settings.
        internal void Layout()
        {
            if (m_LaidOut == Time.frameCount) return;
            m_LaidOut = Time.frameCount;
            var rt = transform as RectTransform;
            if (rt == null || m_RenderMode == RenderMode.WorldSpace || rootCanvas != this) return;
            var cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : null;
            Vector2 pixels = cam != null ? cam.pixelRect.size : new Vector2(Screen.width, Screen.height);
            Vector3 position = pixels / 2;
            var rotation = Quaternion.identity;
            float scale = m_ScaleFactor;
            if (cam != null)
            {
                var ct = cam.transform;
                position = ct.position + ct.forward * m_PlaneDistance;
                rotation = ct.rotation;
                float height = cam.orthographic ? 2 * cam.orthographicSize : 2 * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                scale = height * m_ScaleFactor / pixels.y;
            }
            if (rt.position != position) rt.position = position;
            if (Quaternion.Angle(rt.rotation, rotation) > 1e-3f) rt.rotation = rotation;
            if (rt.localScale != Vector3.one * scale) rt.localScale = Vector3.one * scale;
            rt.SetLayout(Vector2.zero, pixels / m_ScaleFactor, new Vector2(0.5f, 0.5f));
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }

        // Whether every enabled group from t up (to the first that ignores its parents) allows it.
        internal static bool Allows(Transform t, System.Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!allows(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }
}
