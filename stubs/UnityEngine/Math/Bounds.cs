// Stand-in for UnityEngine.Bounds: an axis-aligned box kept as center and extents (half the size).
namespace UnityEngine
{
    /// <summary>
    /// min and max are private here, whereas Unity exposes them as public properties that can also
    /// be set; Unity's Intersects, Expand and SqrDistance are absent too.
    /// </summary>
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5F; }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size { get => extents * 2F; set => extents = value * 0.5F; }
        Vector3 min => center - extents;
        Vector3 max => center + extents;

        /// <summary>The box from corner lo to corner hi.</summary>
        internal static Bounds Span(Vector3 lo, Vector3 hi)
        {
            Vector3 half = (hi - lo) * 0.5F;
            return new Bounds(lo + half, half * 2F);
        }

        public void Encapsulate(Vector3 point) => this = Span(Vector3.Min(min, point), Vector3.Max(max, point));
        public void Encapsulate(Bounds bounds) => this = Span(Vector3.Min(min, bounds.min), Vector3.Max(max, bounds.max));

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public Vector3 ClosestPoint(Vector3 point) => Vector3.Min(Vector3.Max(point, min), max);

        public static bool operator ==(Bounds x, Bounds y) => x.center == y.center && x.extents == y.extents;
        public static bool operator !=(Bounds x, Bounds y) => !(x == y);

        public override bool Equals(object other) => other is Bounds b && center.Equals(b.center) && extents.Equals(b.extents);
        public override int GetHashCode() => System.HashCode.Combine(center, extents);
    }
}
