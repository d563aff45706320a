using UnityEngine;
using UnityEngine.Events;

namespace Zenderia
{
    /// <summary>
    /// Where a gizmo sits next to its target, in 3D and in the 2D plan.
    /// </summary>
    public interface IGizmoTarget
    {
        Vector3 GetGizmoPosition(Camera camera);
        Vector3 GetGizmoPosition2d();
        event UnityAction removed;
    }

    /// <summary>
    /// Rotation in degrees about the up axis.
    /// </summary>
    public interface IRotatable
    {
        float rotation { get; set; }
    }

    public interface IPositionable
    {
        Vector3 position { get; set; }
    }
}
