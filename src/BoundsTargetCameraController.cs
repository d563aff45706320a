using UnityEngine;

/// <summary>
/// Orbits a bounds target: pitch, and yaw relative to the target's yaw, around a pivot at the
/// target's centre plus a pan offset, at the distance that frames the target times a zoom factor.
/// Input and callers set the ideal state; Apply eases the applied state towards it.
/// </summary>
public class BoundsTargetCameraController : CameraController
{
    public float defaultPitch = 20f;
    public float defaultYaw = 0f;
    public float minPitch = 5f;
    public float maxPitch = 85f;
    /// <summary>
    /// Degrees of orbit per pixel of one-finger pan.
    /// </summary>
    public float rotationSpeed = 0.3f;
    /// <summary>
    /// The zoom factor stays between 1 / zoomRange and zoomRange times the framing.
    /// </summary>
    public float zoomRange = 4f;
    public float frameScaleFactor = 1f;
    public float damping = 10f;

    protected float idealPitch, idealYaw;
    protected float zoom = 1f;
    protected Bounds targetBounds;
    private float idealZoom = 1f, pitch, yaw;
    private Vector3 idealPan, pan;
    private IBoundsTarget target;
    private Vector3 targetCenter;
    private Quaternion targetRotation = Quaternion.identity;

    public override CameraType type
    {
        get { return CameraType.BoundsTarget; }
    }

    /// <summary>
    /// The pivot in the target's own space, as its bounds.
    /// </summary>
    public Vector3 IdealPanOffset
    {
        get
        {
            ReadTarget();
            return targetBounds.center + idealPan;
        }
        set
        {
            ReadTarget();
            idealPan = value - targetBounds.center;
        }
    }

    public override float orthoSize
    {
        get { return distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
    }

    /// <summary>
    /// Distance from the pivot that frames a target of this size with zoom 1: the rule of
    /// FrameBounds.FocusCameraOnGameObject.
    /// </summary>
    protected virtual float FrameSize(Vector3 size)
    {
        return Mathf.Max(size.x, size.y, size.z) / Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) * frameScaleFactor;
    }

    protected virtual float distance
    {
        get { return FrameSize(targetBounds.size) * zoom; }
    }

    private Quaternion viewRotation
    {
        get { return Quaternion.Euler(isOrthographic ? 90f : pitch, targetRotation.eulerAngles.y + yaw, 0f); }
    }

    protected void Awake()
    {
        Reset();
    }

    protected void OnEnable()
    {
        Snap();
    }

    public void SetBoundsTarget(IBoundsTarget boundsTarget, bool instant)
    {
        if (target != null)
        {
            target.boundsUpdate -= OnTargetBoundsUpdate;
            target.destroyed -= OnTargetDestroyed;
        }

        target = boundsTarget;
        if (target != null)
        {
            target.boundsUpdate += OnTargetBoundsUpdate;
            target.destroyed += OnTargetDestroyed;
        }

        Reset();
        if (instant)
            Snap();
    }

    private void OnTargetBoundsUpdate(IBoundsTarget boundsTarget)
    {
        if (enabled)
            MainCamera.Instance.OnTargetBoundsUpdate();
    }

    private void OnTargetDestroyed(IBoundsTarget boundsTarget)
    {
        // Another handler of the same event may already have set a new target.
        if (boundsTarget != target) return;

        target.boundsUpdate -= OnTargetBoundsUpdate;
        target.destroyed -= OnTargetDestroyed;
        target = null;
    }

    /// <summary>
    /// Without a target the last one read stays framed.
    /// </summary>
    private void ReadTarget()
    {
        if (target == null) return;

        targetBounds = target.bounds;
        targetCenter = target.center;
        targetRotation = target.rotation;
    }

    private void Snap()
    {
        pitch = idealPitch;
        yaw = idealYaw;
        zoom = idealZoom;
        pan = idealPan;
    }

    public override void Apply(out Vector3 position, out Quaternion rotation, bool instant)
    {
        ReadTarget();

        float t = instant ? 1f : Mathf.Clamp01(damping * Time.deltaTime);
        pitch = Mathf.Lerp(pitch, idealPitch, t);
        yaw += Mathf.DeltaAngle(yaw, idealYaw) * t;
        zoom = Mathf.Lerp(zoom, idealZoom, t);
        pan = Vector3.Lerp(pan, idealPan, t);

        rotation = viewRotation;
        position = targetCenter + targetRotation * pan - rotation * Vector3.forward * distance;
    }

    public override void Reset()
    {
        idealPitch = defaultPitch;
        idealYaw = defaultYaw;
        idealZoom = 1f;
        idealPan = Vector3.zero;
    }

    public override void Panned(Vector2 delta, bool ended)
    {
        // The target turns with the finger: the camera orbits the other way.
        idealYaw += delta.x * rotationSpeed;
        idealPitch = Mathf.Clamp(idealPitch - delta.y * rotationSpeed, minPitch, maxPitch);
    }

    public override void TwoPointPanned(Vector2 delta, bool ended)
    {
        Pan(delta);
    }

    /// <summary>
    /// Moves the pivot against the finger so the scene under it follows the finger.
    /// </summary>
    protected void Pan(Vector2 delta)
    {
        ReadTarget();
        Vector3 move = viewRotation * new Vector3(-delta.x, -delta.y, 0f) * (2f * orthoSize / Screen.height);
        idealPan += Quaternion.Inverse(targetRotation) * move;
    }

    public override void Scaled(float factor, bool ended)
    {
        idealZoom = Mathf.Clamp(idealZoom / Mathf.Sqrt(factor), 1f / zoomRange, zoomRange);
    }

    /// <summary>
    /// Frames world bounds inside the current target by panning and zooming.
    /// </summary>
    public override void Focus(Bounds bounds)
    {
        ReadTarget();
        idealPan = Quaternion.Inverse(targetRotation) * (bounds.center - targetCenter);
        idealZoom = Mathf.Clamp(FrameSize(bounds.size) / FrameSize(targetBounds.size), 1f / zoomRange, zoomRange);
    }

    public override float GetZoomLevel()
    {
        return 0.5f - 0.5f * Mathf.Log(idealZoom) / Mathf.Log(zoomRange);
    }

    public override void SetZoomLevel(float level)
    {
        idealZoom = Mathf.Pow(zoomRange, 1f - 2f * Mathf.Clamp01(level));
    }
}
