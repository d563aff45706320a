using UnityEngine;

/// <summary>
/// Orbit view of the Plan scene around its bounds target; callers may override the framing angles.
/// </summary>
public class OrbitBoundsCameraController : BoundsTargetCameraController
{
    public override CameraType type
    {
        get { return CameraType.Orbit; }
    }

    public float IdealPitch
    {
        set { idealPitch = Mathf.Clamp(value, minPitch, maxPitch); }
    }

    public float IdealYaw
    {
        set { idealYaw = value; }
    }
}
