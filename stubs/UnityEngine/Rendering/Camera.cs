// Stand-in for Unity's Camera: projection and screen/viewport/world conversions computed for real; Render draws nothing.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Nothing (4) is not defined here, unlike Unity's CameraClearFlags.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

    public class Camera : Behaviour
    {
        float? customAspect;
        Matrix4x4? customProjection;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        public bool allowHDR { get; set; } = true;
        public RenderTexture targetTexture { get; set; }
        // viewport rect, in fractions of the target
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public static Camera[] allCameras => Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled);

        public static Camera main
        {
            get
            {
                foreach (var c in allCameras)
                    if (c.tag == "MainCamera") return c;
                return null;
            }
        }

        public Rect pixelRect
        {
            get
            {
                var t = targetTexture;
                float w = t != null ? t.width : Screen.width, h = t != null ? t.height : Screen.height;
                var r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        /// <summary>
        /// Once set, the aspect stays fixed: there is no ResetAspect here, unlike Unity, where
        /// ResetAspect brings back the ratio of the pixel rect.
        /// </summary>
        public float aspect
        {
            get { var r = pixelRect; return customAspect ?? r.width / r.height; }
            set => customAspect = value;
        }

        // custom once set, until ResetProjectionMatrix
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection.HasValue) return customProjection.Value;
                float s = orthographicSize, a = aspect;
                return orthographic ? Matrix4x4.Ortho(-s * a, s * a, -s, s, nearClipPlane, farClipPlane)
                    : Matrix4x4.Perspective(fieldOfView, a, nearClipPlane, farClipPlane);
            }
            set => customProjection = value;
        }

        public void ResetProjectionMatrix() => customProjection = null;

        // view space is right-handed: the camera looks down its -Z
        public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1, 1, -1));
        public Matrix4x4 worldToCameraMatrix => cameraToWorldMatrix.inverse;

        public void Render() { }

        /// <summary>
        /// Returns true without drawing anything into the cubemap, whereas Unity renders the faces
        /// and returns false when rendering fails.
        /// </summary>
        public bool RenderToCubemap(Cubemap cubemap) => true;

        // z of the result is the distance along the camera's forward
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            return new Vector3((c.x / c.w + 1f) * 0.5f, (c.y / c.w + 1f) * 0.5f, -v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        // position.z is the distance from the camera along its forward
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 a = ViewportToView(position, -1f), b = ViewportToView(position, 1f);
            return cameraToWorldMatrix.MultiplyPoint3x4(a + (b - a) * ((position.z + a.z) / (a.z - b.z)));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        // the ray starts on the near plane
        public Ray ViewportPointToRay(Vector3 pos)
        {
            var m = cameraToWorldMatrix;
            Vector3 a = m.MultiplyPoint3x4(ViewportToView(pos, -1f)), b = m.MultiplyPoint3x4(ViewportToView(pos, 1f));
            return new Ray(a, (b - a).normalized);
        }

        public Ray ScreenPointToRay(Vector3 pos) => ViewportPointToRay(ScreenToViewportPoint(pos));

        // the view-space point at a viewport position and a normalised device depth (-1 near, 1 far)
        Vector3 ViewportToView(Vector3 p, float ndcZ)
        {
            Vector4 c = projectionMatrix.inverse * new Vector4(2f * p.x - 1f, 2f * p.y - 1f, ndcZ, 1f);
            return new Vector3(c.x, c.y, c.z) / c.w;
        }
    }
}
