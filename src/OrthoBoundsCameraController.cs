using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Orthographic top view over a bounds target: the ortho size frames the target's footprint times
/// the zoom factor, and one-finger pan moves the view.
/// </summary>
public class OrthoBoundsCameraController : BoundsTargetCameraController
{
    /// <summary>
    /// Raised when the applied ortho size changes.
    /// </summary>
    public event UnityAction changed;

    private float lastOrthoSize;

    public override CameraType type
    {
        get { return CameraType.Orthogonal; }
    }

    public override bool isOrthographic
    {
        get { return true; }
    }

    public override float orthoSize
    {
        get { return FrameSize(targetBounds.size) * zoom; }
    }

    /// <summary>
    /// Half the view height that fits the footprint on screen; at yaw 0 screen up is +z.
    /// </summary>
    protected override float FrameSize(Vector3 size)
    {
        return Mathf.Max(size.z, size.x / MainCamera.Instance.camera.aspect) * 0.5f * frameScaleFactor;
    }

    /// <summary>
    /// Above the target's top by the height at which the controller's field of view would show the
    /// same area.
    /// </summary>
    protected override float distance
    {
        get { return targetBounds.extents.y + orthoSize / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
    }

    public override void Apply(out Vector3 position, out Quaternion rotation, bool instant)
    {
        base.Apply(out position, out rotation, instant);
        if (orthoSize != lastOrthoSize)
        {
            lastOrthoSize = orthoSize;
            if (changed != null)
                changed();
        }
    }

    public override void Panned(Vector2 delta, bool ended)
    {
        Pan(delta);
    }

    public override void Scaled(float factor, bool ended)
    {
        base.Scaled(factor, ended);
        if (ended)
            SendZoom();
    }
}
