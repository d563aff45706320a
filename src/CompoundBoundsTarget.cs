using UnityEngine;

/// <summary>
/// Bounds target over bounds set in its own space (the snapping ghosts) together with another
/// target's box, e.g. what the ghosts dock to.
/// </summary>
public class CompoundBoundsTarget : BoundsTarget
{
    public IBoundsTarget otherBoundsTarget { get; set; }

    private bool hasOwnBounds;

    public override Bounds bounds
    {
        get
        {
            if (otherBoundsTarget == null) return base.bounds;

            Bounds result = base.bounds;
            Vector3 extents = otherBoundsTarget.bounds.extents;
            bool empty = !hasOwnBounds;
            for (int i = 0; i < 8; i++)
            {
                var sign = new Vector3((i & 1) == 0 ? 1 : -1, (i & 2) == 0 ? 1 : -1, (i & 4) == 0 ? 1 : -1);
                var corner = transform.InverseTransformPoint(otherBoundsTarget.center + otherBoundsTarget.rotation * Vector3.Scale(extents, sign));
                if (empty)
                {
                    result = new Bounds(corner, Vector3.zero);
                    empty = false;
                }
                else
                {
                    result.Encapsulate(corner);
                }
            }
            return result;
        }
        set
        {
            hasOwnBounds = true;
            base.bounds = value;
        }
    }

    public void Reset()
    {
        otherBoundsTarget = null;
        hasOwnBounds = false;
    }
}
