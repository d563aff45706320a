using UnityEngine;
using Zenderia;

/// <summary>
/// One camera mode of MainCamera: computes the camera pose and lens from its own state and turns
/// pan, pinch and zoom input into changes of that state.
/// </summary>
public abstract class CameraController : MonoBehaviour
{
    public enum CameraType { FirstPerson, Orbit, Orthogonal, Planner, BoundsTarget }

    public bool xRayMode;
    public float fieldOfView = 60f;
    public float nearClipPlane = 0.1f;
    public float farClipPlane = 1000f;

    public abstract CameraType type { get; }

    public virtual bool isOrthographic
    {
        get { return false; }
    }

    public bool fieldOfViewSet
    {
        get { return !isOrthographic; }
    }

    public bool orthoSizeSet
    {
        get { return isOrthographic; }
    }

    /// <summary>
    /// Half the height the view shows at the point the controller looks at; 0 for a controller
    /// without such a point.
    /// </summary>
    public virtual float orthoSize
    {
        get { return 0f; }
    }

    /// <summary>
    /// Advances the controller's state by one frame (or all the way when instant) and returns the
    /// camera pose it gives.
    /// </summary>
    public abstract void Apply(out Vector3 position, out Quaternion rotation, bool instant);

    public abstract void Reset();

    public abstract void Panned(Vector2 delta, bool ended);

    public abstract void TwoPointPanned(Vector2 delta, bool ended);

    /// <summary>
    /// factor is the ratio of the squared finger distances since the last call, above 1 when the
    /// fingers spread.
    /// </summary>
    public abstract void Scaled(float factor, bool ended);

    public virtual void Focus(Bounds bounds)
    {
    }

    /// <summary>
    /// 0 is zoomed out as far as the controller allows, 1 zoomed in as far.
    /// </summary>
    public abstract float GetZoomLevel();

    public abstract void SetZoomLevel(float level);

    public void SendZoom()
    {
        Interface.ZoomLevelUpdated(GetZoomLevel());
    }
}
