// Stand-in for Unity's CharacterController: moves its transform, stopping short of the first solid collider ahead
// (rays at three heights) and on the first one below.
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        const float Height = 2, Radius = 0.5f;

        public void Move(Vector3 motion)
        {
            float half = Height / 2 * transform.lossyScale.y, radius = Radius * transform.lossyScale.x, hit;
            var side = new Vector3(motion.x, 0, motion.z);
            if (side != Vector3.zero)
                foreach (var dy in new[] { -half / 2, 0, half / 2 })
                    if (Solid(new Ray(transform.position + Vector3.up * dy, side), side.magnitude + radius, out hit))
                        side = side.normalized * Mathf.Min(side.magnitude, Mathf.Max(hit - radius, 0));
            if (motion.y < 0 && Solid(new Ray(transform.position, Vector3.down), half - motion.y, out hit))
                motion.y = -Mathf.Max(hit - half, 0);
            transform.position += new Vector3(side.x, motion.y, side.z);
        }

        // Distance to the nearest collider on the ray that is neither a trigger nor this one.
        bool Solid(Ray ray, float maxDistance, out float distance)
        {
            foreach (var hit in Physics.RaycastAll(ray, maxDistance, ~0))
                if (!hit.collider.isTrigger && hit.collider.gameObject != gameObject) { distance = hit.distance; return true; }
            distance = 0;
            return false;
        }

        internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit) =>
            RayBox(Vector3.zero, new Vector3(2 * Radius, Height, 2 * Radius), ray, maxDistance, out hit);
    }
}
