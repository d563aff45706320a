using UnityEngine;

/// <summary>
/// Something a camera can frame: bounds local to its transform, its world centre and rotation,
/// and events when the bounds change or the target goes away.
/// </summary>
public interface IBoundsTarget
{
    event BoundsTarget.BoundsTargetAction boundsUpdate;
    event BoundsTarget.BoundsTargetAction destroyed;

    Bounds bounds { get; }
    Vector3 center { get; }
    Quaternion rotation { get; }
    float width { get; }
    float height { get; }
}
