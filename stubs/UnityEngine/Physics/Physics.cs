// Stand-in for Unity's Physics: gravity and the ray test behind PhysicsRaycaster and CharacterController.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        // Every enabled collider on an active GameObject whose layer is in the mask, triggers included, nearest first.
        internal static List<RaycastHit> RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0
                    && c.Raycast(ray, maxDistance, out hit))
                    hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }
    }

    internal struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point, normal;
    }
}
