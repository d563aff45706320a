using UnityEngine;

/// <summary>
/// Walkthrough view: the camera sits at the FpsController's camera pivot, which its joysticks and
/// the pans passed on here move; pinch and zoom narrow or widen the field of view.
/// </summary>
public class FirstPersonCameraController : CameraController
{
    public FpsController character;
    public float minFieldOfView = 20f;
    public float maxFieldOfView = 90f;

    private float defaultFieldOfView;

    public override CameraType type
    {
        get { return CameraType.FirstPerson; }
    }

    private void Awake()
    {
        defaultFieldOfView = fieldOfView;
    }

    /// <summary>
    /// The walker and its joysticks are there only while this controller is.
    /// </summary>
    private void OnEnable()
    {
        character.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        character.gameObject.SetActive(false);
    }

    public override void Apply(out Vector3 position, out Quaternion rotation, bool instant)
    {
        position = character.cameraPivot.position;
        rotation = character.cameraPivot.rotation;
    }

    public override void Reset()
    {
        fieldOfView = defaultFieldOfView;
    }

    public override void Panned(Vector2 delta, bool ended)
    {
        // FpsController takes a rate, as from its joysticks: this frame's pixels go on as screen
        // heights a second, which turns about 0.3 degrees a pixel, as the orbit camera does.
        character.Panned(delta / (Screen.height * Time.deltaTime));
    }

    public override void TwoPointPanned(Vector2 delta, bool ended)
    {
        character.OnAlternativeDeltaMoveTwoFinger(delta);
    }

    public override void Scaled(float factor, bool ended)
    {
        fieldOfView = Mathf.Clamp(fieldOfView / Mathf.Sqrt(factor), minFieldOfView, maxFieldOfView);
    }

    public override float GetZoomLevel()
    {
        return Mathf.InverseLerp(maxFieldOfView, minFieldOfView, fieldOfView);
    }

    public override void SetZoomLevel(float level)
    {
        fieldOfView = Mathf.Lerp(maxFieldOfView, minFieldOfView, level);
    }
}
