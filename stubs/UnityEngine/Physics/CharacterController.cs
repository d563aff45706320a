// Stand-in for Unity's CharacterController: moves its transform and stops on the first solid collider below.
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        const float Height = 2, Radius = 0.5f;

        public CollisionFlags Move(Vector3 motion)
        {
            var flags = CollisionFlags.None;
            if (motion.y < 0)
            {
                float half = Height / 2 * transform.lossyScale.y;
                foreach (var hit in Physics.RaycastAll(new Ray(transform.position, Vector3.down), half - motion.y, ~0))
                {
                    if (hit.collider.isTrigger || hit.collider.gameObject == gameObject) continue;
                    motion.y = -Mathf.Max(hit.distance - half, 0);
                    flags = CollisionFlags.Below;
                    break;
                }
            }
            transform.position += motion;
            return flags;
        }

        internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit) =>
            RayBox(Vector3.zero, new Vector3(2 * Radius, Height, 2 * Radius), ray, maxDistance, out hit);
    }
}
