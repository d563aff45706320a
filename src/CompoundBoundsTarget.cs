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

            Matrix4x4 otherToLocal = transform.worldToLocalMatrix * Matrix4x4.TRS(otherBoundsTarget.center, otherBoundsTarget.rotation, Vector3.one);
            Bounds result = MeshUtils.TransformBounds(otherToLocal, new Bounds(Vector3.zero, otherBoundsTarget.bounds.size));
            if (hasOwnBounds) result.Encapsulate(base.bounds);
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
