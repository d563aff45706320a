using UnityEngine;

/// <summary>
/// Frames one component from its front at the default angles; one-finger pan moves the view
/// instead of orbiting.
/// </summary>
public class PlannerCameraController : BoundsTargetCameraController
{
    public override CameraType type
    {
        get { return CameraType.Planner; }
    }

    public override void Panned(Vector2 delta, bool ended)
    {
        Pan(delta);
    }
}
