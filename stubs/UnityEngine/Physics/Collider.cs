// Stand-in for Unity's Collider and its shapes: plain state plus a world-space ray test per shape.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>
        /// Internal here, with the order (ray, maxDistance, out hit), whereas Unity's
        /// Collider.Raycast is public and takes (ray, out hit, maxDistance).
        /// </summary>
        internal abstract bool Raycast(Ray ray, float maxDistance, out RaycastHit hit);

        // Ray against the box center +- size/2 in this transform's local space (rotation and scale included);
        // a ray starting inside the box does not hit it.
        internal bool RayBox(Vector3 center, Vector3 size, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var w2l = transform.worldToLocalMatrix;
            Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float lo = center[i] - Mathf.Abs(size[i]) / 2, hi = center[i] + Mathf.Abs(size[i]) / 2;
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo || o[i] > hi) return false;
                    continue;
                }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                if (Mathf.Min(t1, t2) > near) { near = Mathf.Min(t1, t2); axis = i; }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0 || near > maxDistance) return false;
            var n = Vector3.zero;
            n[axis] = d[axis] > 0 ? -1 : 1;
            hit = new RaycastHit { collider = this, distance = near, point = ray.GetPoint(near), normal = w2l.transpose.MultiplyVector(n).normalized };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit) => RayBox(center, size, ray, maxDistance, out hit);
    }

    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;

        // Approximated by the bounding box of the capsule (centred, along y).
        internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            var size = Vector3.one * 2 * radius;
            size.y = Mathf.Max(height, 2 * radius);
            return RayBox(Vector3.zero, size, ray, maxDistance, out hit);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        // Front faces only (clockwise winding as seen along the ray), as Unity's default queries.
        internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            if (sharedMesh == null) return false;
            var w2l = transform.worldToLocalMatrix;
            var l2w = transform.localToWorldMatrix;
            Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
            bool mirrored = Vector3.Dot(Vector3.Cross(l2w.GetColumn(0), l2w.GetColumn(1)), l2w.GetColumn(2)) < 0;
            Vector3[] v = sharedMesh.vertices;
            int[] tri = sharedMesh.triangles;
            float best = maxDistance;
            int found = -1;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
                if ((Vector3.Dot(Vector3.Cross(e1, e2), d) < 0) == mirrored) continue;
                var p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f) continue;
                var s = o - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0 || u > 1) continue;
                var q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(d, q) / det, t = Vector3.Dot(e2, q) / det;
                if (w < 0 || u + w > 1 || t < 0 || t > best) continue;
                best = t;
                found = i;
            }
            if (found < 0) return false;
            Vector3 w0 = l2w.MultiplyPoint3x4(v[tri[found]]);
            var normal = Vector3.Cross(l2w.MultiplyPoint3x4(v[tri[found + 1]]) - w0, l2w.MultiplyPoint3x4(v[tri[found + 2]]) - w0).normalized;
            hit = new RaycastHit { collider = this, distance = best, point = ray.GetPoint(best), normal = normal };
            return true;
        }
    }
}
