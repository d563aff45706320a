/*
 * Holds a box local to the GameObject's transform and reports its world centre, rotation and size;
 * setting the box raises boundsUpdate and destruction raises destroyed, which camera controllers
 * subscribe to.
 */
using UnityEngine;

/// <summary>
/// Bounds target with settable bounds, local to its GameObject's transform.
/// </summary>
public class BoundsTarget : MonoBehaviour, IBoundsTarget
{
    public delegate void BoundsTargetAction(IBoundsTarget target);

    public event BoundsTargetAction boundsUpdate;
    public event BoundsTargetAction destroyed;

    private Bounds _bounds;

    public virtual Bounds bounds
    {
        get { return _bounds; }
        set
        {
            _bounds = value;
            if (boundsUpdate != null)
                boundsUpdate(this);
        }
    }

    public Vector3 center
    {
        // Reads the virtual bounds, so a subclass's combined box also sets the centre.
        get { return transform.TransformPoint(bounds.center); }
    }

    public Quaternion rotation
    {
        get { return transform.rotation; }
    }

    public float width
    {
        get { return bounds.size.x; }
    }

    public float height
    {
        get { return bounds.size.y; }
    }

    protected void OnDestroy()
    {
        if (destroyed != null)
            destroyed(this);
    }
}
