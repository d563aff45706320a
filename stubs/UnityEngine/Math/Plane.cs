// Stand-in for UnityEngine.Plane and Ray: a plane as unit normal and distance (dot(normal, p) + distance = 0 on it), a ray with a unit direction.
namespace UnityEngine
{
    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public Vector3 normal { get; }
        public float distance { get; }

        public bool GetSide(Vector3 point) => Vector3.Dot(normal, point) + distance > 0F;

        // enter: the ray parameter where it meets the plane; a ray parallel to the plane or meeting it behind its origin misses.
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            enter = along == 0F ? 0F : -(Vector3.Dot(ray.origin, normal) + distance) / along;
            return enter > 0F;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 origin { get; }
        public Vector3 direction { get; }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }
}
