/*
 * Drives a Unity camera from whichever of its CameraController components is active, and blends
 * position, rotation, field of view and clip planes over an eased, timed tween when the active
 * controller changes. SetController picks a controller and TriggerTween records the starting
 * camera state. LateUpdate then asks the controller for its target pose each frame and
 * interpolates toward it, using a pivot-based dolly zoom when either end is orthographic, and
 * raises transitionEnded when the timer runs out. Secondary cameras are created on demand and kept
 * in step through the fieldOfView, clip plane and orthographicSize setters and the projection
 * matrix callbacks. Each frame also produces cameraMovement, a 0..1 measure of how fast the view
 * moved.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Zenderia;

[RequireComponent(typeof(Camera))]
public class MainCamera : MonoBehaviour
{
    public static MainCamera Instance
    {
        // Looks for a MainCamera in the scene, then on Camera.main, and caches the result. If
        // neither has one it logs an error and returns null, and it searches again on the next
        // call.
        get
        {
            if (instance == null)
            {
                MainCamera camera = FindObjectOfType(typeof(MainCamera)) as MainCamera;
                if (camera == null)
                {
                    camera = Camera.main != null ? Camera.main.gameObject.GetComponent<MainCamera>() : null;
                    if (camera == null)
                        Debug.LogError("MainCamera not found!");
                }

                instance = camera;
            }
            return instance;
        }
    }

    public static bool exists
    {
        // Reads only the cached field, so it never starts a search. It stays false until Awake
        // runs or Instance has resolved a camera.
        get { return instance != null; }
    }

    /// <summary>
    /// Raised with the new controller's type: at once from SetController when the transition time
    /// is zero, otherwise from LateUpdate on the frame the timer reaches zero.
    /// </summary>
    public event CameraEvent transitionEnded;

    public delegate void CameraEvent(CameraController.CameraType type);

    /// <summary>
    /// When true, OnTargetBoundsUpdate restarts the tween toward the current controller.
    /// </summary>
    public bool triggerOnBoundsUpdate;

    /// <summary>
    /// Indexed by SetController. Awake snaps to index 0 with no tween when the array is non-empty.
    /// </summary>
    public CameraController[] controllers;

    public bool xRay
    {
        get { return currentController == null ? false : currentController.xRayMode; }
    }

    public Camera camera { get; private set; }

    public CameraClearFlags clearFlags
    {
        get { return camera.clearFlags; }

        set { camera.clearFlags = value; }
    }

    public CameraController currentController { get; private set; }

    /// <summary>
    /// Only one step of history is kept, so calling SetLastController repeatedly toggles between
    /// two controllers.
    /// </summary>
    private int currentControllerIndex, lastControllerIndex;
    /// <summary>
    /// Seconds left in the running tween. Zero means no transition is in progress, and LateUpdate
    /// copies the controller's pose directly.
    /// </summary>
    private float timeLeft;

    /// <summary>
    /// Snapshot of the camera taken by TriggerTween. It is the start value of every interpolation
    /// in LateUpdate.
    /// </summary>
    private Vector3 oldPosition;
    private Quaternion oldRotation;
    private float oldFov;
    private float oldNearClipPlane;
    private float oldFarClipPlane;

    private bool oldIsOrtho;
    private float oldOrthoSize;

    /// <summary>
    /// Pivot data for a blend into or out of orthographic, computed once on the first tweened
    /// frame. SetController clears initialized so the next blend recomputes it.
    /// </summary>
    private struct CameraPivotTransitionData
    {
        public bool initialized;
        public Vector3 oldPivot, newPivot;
        public float oldDist, newDist;
        public float orthoSize;
        public float tanMax;
        public float fovFrom, fovTo;
    }

    private CameraPivotTransitionData pivotData;

    /// <summary>
    /// Total duration of the current tween, used to turn timeLeft into a 0..1 progress value.
    /// </summary>
    private float time = defaultTransitionTime;
    public const float defaultTransitionTime = 0.5f;
    /// <summary>
    /// Weights for rotation and translation in cameraMovement.
    /// </summary>
    const float rotationFactor = 0.8f;
    const float positionFactor = 2.6f;
    const float minFov = 0.001f;

    /// <summary>
    /// SetContentInteractionEnabled edits this raycaster's event mask and turns the secondary
    /// furniture raycaster on or off as a whole.
    /// </summary>
    [SerializeField] private PrioritizedPhysicsRaycaster raycasterMain;
    [SerializeField] private PrioritizedPhysicsRaycaster raycasterSecondaryFurniture;

    /// <summary>
    /// Recomputed at the end of every LateUpdate that has a controller. It is capped at 1.
    /// </summary>
    public float cameraMovement
    {
        get
        {
            return _cameraMovement;
        }
    }

    private float _cameraMovement;

    private Vector3 lastPosition;
    private Quaternion lastRotation;

    /// <summary>
    /// Added by SetViewport the first time it is called. Its events push the offset projection to
    /// the secondary cameras.
    /// </summary>
    private OffsetCameraProjection offsetCenter;

    /// <summary>
    /// Created by ActivateOverlayCamera and null until then. Every setter and callback skips the
    /// null ones.
    /// </summary>
    private Camera preIsolationCamera, overlayCamera, isolationCamera;

    public Camera planBackgroundCamera
    {
        get { return _planBackgroundCamera; }
    }

    private static MainCamera instance = null;
    private Camera _planBackgroundCamera, _tenantSkinCamera;

    public Camera tenantSkinCamera
    {
        get { return _tenantSkinCamera; }
    }

    private void Awake()
    {
        // Assigned before anything else, because SetController and the property setters below all
        // read camera.
        camera = GetComponent<Camera>();
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.LogError("MainCamera already exists!");
            Destroy(gameObject);
        }

        if (controllers != null && controllers.Length > 0)
        {
            // A transition time of zero makes the first controller apply instantly, set
            // orthographic mode and fire transitionEnded with no tween.
            SetController(currentControllerIndex, 0);
        }

        // Seeds the previous pose so the first cameraMovement is measured from the spawn pose
        // rather than the origin.
        lastPosition = transform.position;
        lastRotation = transform.rotation;
    }

    private void LateUpdate()
    {
        // With no controller the camera is left alone and cameraMovement keeps its last value.
        if (currentController == null) return;

        Vector3 newPosition;
        Quaternion newRotation;
        // The target pose is recomputed every frame, even during a tween, so the blend follows a
        // moving target.
        currentController.Apply(out newPosition, out newRotation, false);

        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            // On the frame the tween finishes, no pose is written. The next frame takes the
            // direct-copy branch and lands exactly on the target.
            if (timeLeft <= 0)
            {
                timeLeft = 0;

                var newIsOrthographic = currentController.isOrthographic;

                // A blend into orthographic runs as a perspective camera with a shrinking field of
                // view, so the orthographic flag is switched only here. A blend out of
                // orthographic was already switched to perspective in SetController.
                camera.orthographic = newIsOrthographic;
                if (newIsOrthographic)
                {
                    ActivatePlanBackgroundCamera(true);
                }

                if (transitionEnded != null)
                {
                    transitionEnded(currentController.type);
                }
            }
            else
            {
                // Progress runs from 0 to 1. For example, with time 0.5 and timeLeft 0.2 it is 1 -
                // 0.4 = 0.6 before easing.
                float factor = 1 - timeLeft / time;

                factor = EaseUtils.EaseQuadraticInOut(factor);

                if (oldIsOrtho || currentController.isOrthographic)
                {
                    // The pivots are the closest points between the old and new lines of sight.
                    // The blend swings the camera around them while the distances to them are
                    // interpolated.
                    if (!pivotData.initialized)
                    {
                        var oldV = oldRotation * Vector3.forward;
                        var newV = newRotation * Vector3.forward;

                        LinearAlgebraUtils.ClosestPoint(oldPosition, oldV, newPosition, newV,
                                                        out pivotData.oldPivot);
                        LinearAlgebraUtils.ClosestPoint(newPosition, newV, oldPosition, oldV,
                                                        out pivotData.newPivot);

                        pivotData.oldDist = (oldPosition - pivotData.oldPivot).magnitude;
                        pivotData.newDist = (newPosition - pivotData.newPivot).magnitude;

                        float fov;
                        // Coming from orthographic, the field of view grows from minFov to the
                        // controller's value and the old ortho size is kept. Going to orthographic
                        // runs the other way, using the target ortho size.
                        if (oldIsOrtho)
                        {
                            pivotData.fovFrom = minFov;
                            pivotData.fovTo = currentController.fieldOfView;
                            fov = pivotData.fovTo;

                            pivotData.orthoSize = oldOrthoSize;
                        }
                        else
                        {
                            pivotData.fovFrom = oldFov;
                            pivotData.fovTo = minFov;
                            fov = oldFov;

                            pivotData.orthoSize = currentController.orthoSize;
                        }

                        // Tangent of half the perspective-end field of view. At that end the
                        // distance correction below is zero.
                        pivotData.tanMax = Mathf.Tan(fov / 2 * Mathf.Deg2Rad);

                        pivotData.initialized = true;
                    }

                    float dist = Mathf.Lerp(pivotData.oldDist, pivotData.newDist, factor);
                    fieldOfView = Mathf.Lerp(pivotData.fovFrom, pivotData.fovTo, factor);


                    var tanFov = Mathf.Tan(fieldOfView / 2 * Mathf.Deg2Rad);
                    // Pulls the camera back so a half-height of orthoSize at the pivot keeps
                    // filling the view. For example, with orthoSize 5 and a 60° end, the base
                    // distance is 5/0.577 = 8.66. At 30° it is 5/0.268 = 18.66, so distCorr is 10.
                    // Near minFov it becomes very large, which approximates an orthographic view.
                    var distCorr = pivotData.orthoSize / tanFov - pivotData.orthoSize / pivotData.tanMax;
                    var pivot = Vector3.Lerp(pivotData.oldPivot, pivotData.newPivot, factor);

                    var rot = Quaternion.Slerp(oldRotation, newRotation, factor);

                    transform.position = pivot + rot * new Vector3(0, 0, -dist - distCorr);
                    transform.rotation = rot;

                    // The clip planes shift by the same correction so the scene stays inside the
                    // clip range while the camera is pulled back.
                    nearClipPlane = Mathf.Lerp(oldNearClipPlane, currentController.nearClipPlane, factor) + distCorr;
                    farClipPlane = Mathf.Lerp(oldFarClipPlane, currentController.farClipPlane, factor) + distCorr;
                }
                else
                {
                    transform.position = Vector3.Lerp(oldPosition, newPosition, factor);
                    transform.rotation = Quaternion.Slerp(oldRotation, newRotation, factor);

                    // The field of view blends only when the controller supplies one. Otherwise
                    // the camera keeps whatever value it has.
                    if(currentController.fieldOfViewSet)
                        fieldOfView = Mathf.Lerp(oldFov, currentController.fieldOfView, factor);

                    nearClipPlane = Mathf.Lerp(oldNearClipPlane, currentController.nearClipPlane, factor);
                    farClipPlane = Mathf.Lerp(oldFarClipPlane, currentController.farClipPlane, factor);
                }
            }
        }
        else
        {
            transform.position = newPosition;
            transform.rotation = newRotation;

            // Field of view and ortho size are copied only when the controller sets them. Clip
            // planes are always copied.
            if (currentController.fieldOfViewSet)
                fieldOfView = currentController.fieldOfView;

            if (currentController.orthoSizeSet)
                orthographicSize = currentController.orthoSize;

            nearClipPlane = currentController.nearClipPlane;
            farClipPlane = currentController.farClipPlane;
        }


        var currentPosition = transform.position;
        var currentRotation = transform.rotation;

        // Movement is normalised by fov times deltaTime. For example, fov 60 at a deltaTime of
        // 0.016 gives 0.96. Turning 0.5° contributes 0.5*0.8/0.96 ≈ 0.42 and moving 0.1 units
        // contributes 0.1*2.6/0.96 ≈ 0.27, for a total of 0.69.
        var distDelta = (currentPosition - lastPosition).magnitude;
        var angleDelta = Quaternion.Angle(currentRotation, lastRotation);
        var maxDelta = camera.fieldOfView * Time.deltaTime;
        var angleFactor = angleDelta * rotationFactor / maxDelta;
        var distFactor = distDelta * positionFactor / maxDelta;
        _cameraMovement = Mathf.Min(1, angleFactor + distFactor);

        lastPosition = transform.position;
        lastRotation = transform.rotation;
    }

    private void OnEnable()
    {
        // Enabling or disabling this component shows or hides the main camera.
        camera.enabled = true;
    }

    private void OnDisable()
    {
        camera.enabled = false;
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static reference, so destroying a duplicate
        // leaves the original in place.
        if (instance == this)
            instance = null;

        if (offsetCenter != null)
        {
            offsetCenter.onProjectionMatrixSet -= OnProjectionMatrixSet;
            offsetCenter.onProjectionMatrixReset -= OnProjectionMatrixReset;
        }
    }

    public void SetBoundsTarget(IBoundsTarget boundsTarget, bool instant = false)
    {
        // Every bounds-target controller gets the target, not only the active one, so switching
        // controllers later already has it.
        for (int i = 0; i < controllers.Length; ++i)
        {
            var ctrl = controllers[i];
            if (ctrl is BoundsTargetCameraController)
            {
                (ctrl as BoundsTargetCameraController).SetBoundsTarget(boundsTarget, instant);
            }
        }
    }

    public void SetController(int index)
    {
        SetController(index, defaultTransitionTime);
    }

    public void SetController(int index, float transitionTime)
    {
        lastControllerIndex = currentControllerIndex;
        // Detaching from any parent makes the world pose written in LateUpdate the actual pose.
        transform.parent = null;

        for (int i = 0; i < controllers.Length; ++i)
        {
            // Only the selected controller stays enabled. The index must be within controllers or
            // the lookup below throws.
            controllers[i].enabled = i == index;
        }

        currentControllerIndex = index;
        currentController = controllers[index];

        var newIsOrthographic = currentController.isOrthographic;

        pivotData.initialized = false;

        if (transitionTime > 0)
        {
            TriggerTween(transitionTime);

            // Leaving orthographic switches to perspective at once so the blend can run. Entering
            // orthographic waits until LateUpdate finishes the tween.
            if (!newIsOrthographic)
            {
                camera.orthographic = false;
                ActivatePlanBackgroundCamera(false);
            }
        }
        else
        {
            // A zero-time switch applies the projection mode, background cameras and event
            // immediately.
            camera.orthographic = newIsOrthographic;
            ActivatePlanBackgroundCamera(newIsOrthographic);
            if (transitionEnded != null)
            {
                transitionEnded(currentController.type);
            }
        }
    }

    /// <summary>
    /// Trigger the transitions to the current controller, needed if the target bounds change in perspective views.
    /// </summary>
    /// <param name="transitionTime">Transition time.</param>
    public void TriggerTween(float transitionTime = defaultTransitionTime)
    {
        // Remember old values.
        oldRotation = transform.rotation;
        // Calling this again mid-tween restarts the blend from the current, partly blended pose.
        oldPosition = transform.position;
        oldFov = camera.fieldOfView;
        oldNearClipPlane = camera.nearClipPlane;
        oldFarClipPlane = camera.farClipPlane;
        oldIsOrtho = camera.orthographic;
        oldOrthoSize = camera.orthographicSize;

        time = timeLeft = transitionTime;
    }

    public void SetController(CameraController.CameraType type, float transitionTime = defaultTransitionTime)
    {
        // Asking for the type already active does nothing: no tween and no event.
        if (currentController != null && currentController.type == type) return;

        for (int i = 0; i < controllers.Length; ++i)
        {
            // The first controller of the requested type wins. If none matches, an error is logged
            // and the controller is left unchanged.
            if (controllers[i].type == type)
            {
                SetController(i, transitionTime);
                return;
            }
        }

        Debug.LogError(string.Format("MainCamera.SetController: Type {0} not found!", type));
    }

    public void SetLastController()
    {
        // Uses the default transition time.
        SetController(lastControllerIndex);
    }

    public int GetNextControllerId()
    {
        // Wraps around. With 3 controllers, index 2 goes to 0, and GetPreviousControllerId from 0
        // returns 2.
        return (currentControllerIndex + 1) % controllers.Length;
    }

    public int GetPreviousControllerId()
    {
        return ((currentControllerIndex == 0 ? controllers.Length : currentControllerIndex) - 1);
    }

    public void Reset()
    {
        // Requires a current controller.
        currentController.Reset();
    }

    public void OnTargetBoundsUpdate()
    {
        if (triggerOnBoundsUpdate)
        {
            TriggerTween();
        }
    }

    public void SetContentInteractionEnabled(bool enabled)
    {
        LayerMask mask = raycasterMain.eventMask;

        // Enabling ORs these content layers into the mask. Disabling ANDs with their complement.
        // Other layers in the mask are left untouched either way.
        LayerMask contentMask = Layer.FloorMask | Layer.FurnitureMask | Layer.FurnitureFXMask | Layer.FurnitureHierarchyMask | Layer.FurnitureIsolationMask | Layer.FurniturePreIsolationMask | Layer.PlanMask | Layer.StaticStructureMask | Layer.WallSectionMask;

        if (enabled)
        {
            mask |= contentMask;
        }
        else
        {
            contentMask = ~contentMask;
            mask &= contentMask;
        }

        raycasterMain.eventMask = mask;

        raycasterSecondaryFurniture.enabled = enabled;
    }

    public void Panned(Vector2 delta, bool ended = false)
    {
        // Single-point pans are ignored while two or more touches are down, so multi-touch
        // gestures go only through TwoPointPanned.
        if (Input.touchCount < 2)
        {
            currentController.Panned(delta, ended);
        }
    }

    public void TwoPointPanned(Vector2 delta, bool ended = false)
    {
        currentController.TwoPointPanned(delta, ended);
    }

    public void Scaled(float delta, bool ended = false)
    {
        currentController.Scaled(delta, ended);
    }

    public void Focus(Bounds? bounds)
    {
        // A null value resets the controller instead of focusing it.
        if (bounds != null)
        {
            currentController.Focus(bounds.Value);
        }
        else
        {
            currentController.Reset();
        }
    }

    public float fieldOfView
    {
        get
        {
            return camera.fieldOfView;
        }

        set
        {
            camera.fieldOfView = value;

            // fov must be synched to secondary cameras because of prisms isolation shader 
            if (isolationCamera != null)
                isolationCamera.fieldOfView = value;

            if (preIsolationCamera != null)
                preIsolationCamera.fieldOfView = value;

            if (overlayCamera != null)
                overlayCamera.fieldOfView = value;
        }
    }

    public float nearClipPlane
    {
        get
        {
            return camera.nearClipPlane;
        }

        set
        {
            // Mirrored onto the secondary cameras so they clip exactly like the main camera.
            camera.nearClipPlane = value;

            if (isolationCamera != null)
                isolationCamera.nearClipPlane = value;

            if (preIsolationCamera != null)
                preIsolationCamera.nearClipPlane = value;

            if (overlayCamera != null)
                overlayCamera.nearClipPlane = value;
        }
    }

    public float farClipPlane
    {
        get
        {
            return camera.farClipPlane;
        }

        set
        {
            // Mirrored onto the secondary cameras, matching nearClipPlane.
            camera.farClipPlane = value;

            if (isolationCamera != null)
                isolationCamera.farClipPlane = value;

            if (preIsolationCamera != null)
                preIsolationCamera.farClipPlane = value;

            if (overlayCamera != null)
                overlayCamera.farClipPlane = value;
        }
    }

    public float orthographicSize
    {
        get { return camera.orthographicSize; }

        set
        {
            // Only the plan background camera is orthographic, so only it shares the size.
            camera.orthographicSize = value;

            if (_planBackgroundCamera != null)
                _planBackgroundCamera.orthographicSize = value;
        }
    }

    public void ActivateOverlayCamera (bool activate=true)
	{
		if (activate) {
			// Isolation and FX layers move off the main camera onto the dedicated cameras created
			// below.
			camera.cullingMask &= ~(Layer.FurniturePreIsolationMask | Layer.FurnitureIsolationMask | Layer.FurnitureFXMask);

			// The overlay camera is created first, because the other two take their depth from it:
			// isolation renders just above it and pre-isolation just below.
			if (overlayCamera == null)
				overlayCamera = Instantiate (Resources.Load<Camera> ("Prefabs/OverlayCamera"));
            if (isolationCamera == null)
            {
                var isolationCameraGo = new GameObject("IsolationCamera");
                // Parented with the local pose kept, so each secondary camera follows the main
                // camera's pose without copying it.
                isolationCameraGo.transform.SetParent(transform, false);

                isolationCamera = isolationCameraGo.AddComponent<Camera>();
                isolationCamera.clearFlags = CameraClearFlags.Depth;
                isolationCamera.nearClipPlane = camera.nearClipPlane;
                isolationCamera.farClipPlane = camera.farClipPlane;
                isolationCamera.depth = overlayCamera.depth + 1;

                isolationCamera.cullingMask = Layer.FurnitureIsolationMask | Layer.FurnitureFXMask;
            }

			if (preIsolationCamera == null) {
				var preIsolationCameraGo = new GameObject ("PreIsolationCamera");
				preIsolationCameraGo.transform.SetParent (transform, false);

				preIsolationCamera = preIsolationCameraGo.AddComponent<Camera>();
				preIsolationCamera.clearFlags = CameraClearFlags.Depth;
				preIsolationCamera.nearClipPlane = camera.nearClipPlane;
				preIsolationCamera.farClipPlane = camera.farClipPlane;
				preIsolationCamera.depth = overlayCamera.depth - 1;

				preIsolationCamera.cullingMask = Layer.FurniturePreIsolationMask;
			}

			// If an offset viewport is already active, the new cameras receive the current
			// projection at once instead of waiting for the next callback.
			if (offsetCenter != null && offsetCenter.enabled)
				OnProjectionMatrixSet (camera.projectionMatrix);
		} else {
			// Deactivation puts the furniture and FX layers back on the main camera. The secondary
			// cameras are kept and only disabled below.
			camera.cullingMask |= Layer.CombinedFurnitureMask | Layer.FurnitureFXMask;
		}

		// Re-syncs field of view and clip planes, because values may have changed while these
		// cameras were off.
		if (isolationCamera != null) {
			isolationCamera.fieldOfView = fieldOfView;
			isolationCamera.nearClipPlane = nearClipPlane;
			isolationCamera.farClipPlane = farClipPlane;

			isolationCamera.enabled = activate;
		}

		if (preIsolationCamera != null) {
			preIsolationCamera.fieldOfView = fieldOfView;
			preIsolationCamera.nearClipPlane = nearClipPlane;
			preIsolationCamera.farClipPlane = farClipPlane;

			preIsolationCamera.enabled = activate;
		}

		if (overlayCamera != null) {			
			overlayCamera.gameObject.SetActive (activate);
		}
	}

    public void ActivatePlanBackgroundCamera (bool activate = true)
    {
        if (activate)
        {
            camera.cullingMask &= ~Layer.BackgroundMask;

            // The tenant skin camera must exist first, because the background camera's depth is
            // one below it. It is created inactive and switched on at the end.
            if (_tenantSkinCamera == null)
            {
                _tenantSkinCamera = Instantiate(Resources.Load<Camera>("Prefabs/TenantSkinCamera"));
                _tenantSkinCamera.cullingMask = Layer.UIMask;
                _tenantSkinCamera.gameObject.SetActive(false);
            }

            if (_planBackgroundCamera == null)
            {
                var planBackgroundCameraGo = new GameObject("PlanBackgroundCamera");
                planBackgroundCameraGo.transform.SetParent(transform, false);

                _planBackgroundCamera = planBackgroundCameraGo.AddComponent<Camera>();
                _planBackgroundCamera.orthographic = true;
                _planBackgroundCamera.nearClipPlane = camera.nearClipPlane;
                _planBackgroundCamera.farClipPlane = camera.farClipPlane;
                _planBackgroundCamera.depth = _tenantSkinCamera.depth - 1;

                _planBackgroundCamera.cullingMask = Layer.BackgroundMask;
                _planBackgroundCamera.allowHDR = false;
            }

            // Clearing only depth lets the background camera's image show beneath the main camera.
            // Deactivation restores the skybox and the background layer.
            camera.clearFlags = CameraClearFlags.Depth;
        }
        else
        {
            camera.cullingMask |= Layer.BackgroundMask;
            camera.clearFlags = CameraClearFlags.Skybox;
        }

        if (_planBackgroundCamera != null)
            _planBackgroundCamera.gameObject.SetActive(activate);

        if (_tenantSkinCamera != null)
            _tenantSkinCamera.gameObject.SetActive(activate);
    }

	public void SetZoomLevel(float level){
		// Zoom levels apply only to bounds-target controllers. Other controllers ignore the call.
		if (currentController is BoundsTargetCameraController) {
			currentController.SetZoomLevel (level);
		}
	}

	public void SetViewport (float left = 0, float right = 1, float top = 1, float bottom = 0)
	{
		// The component and its two event subscriptions are added only once. OnDestroy removes the
		// subscriptions. The defaults describe the full viewport.
		if (offsetCenter == null) {
			offsetCenter = gameObject.AddComponent<OffsetCameraProjection> ();
			offsetCenter.onProjectionMatrixSet += OnProjectionMatrixSet;
			offsetCenter.onProjectionMatrixReset += OnProjectionMatrixReset;
		}

		offsetCenter.left = left;
		offsetCenter.right = right;
		offsetCenter.top = top;
		offsetCenter.bottom = bottom;

		offsetCenter.enabled = true;
	}

	public void ResetViewport ()
	{
		// Does nothing if no viewport was ever set.
		if (offsetCenter != null)
			offsetCenter.Deactivate ();
	}

	private void OnProjectionMatrixSet (Matrix4x4 matrix)
	{
		// The offset projection is shared with each existing secondary camera so all layers line
		// up on screen.
		if (isolationCamera != null) {
			isolationCamera.projectionMatrix = matrix;
		}

		if (preIsolationCamera != null) {
			preIsolationCamera.projectionMatrix = matrix;
		}

		if (overlayCamera != null) {
			overlayCamera.projectionMatrix = matrix;
		}
	}

	private void OnProjectionMatrixReset ()
	{
		if (isolationCamera != null) {			
			isolationCamera.ResetProjectionMatrix ();
		}

		if (preIsolationCamera != null) {			
			preIsolationCamera.ResetProjectionMatrix ();
		}

		if (overlayCamera != null) {			
			overlayCamera.ResetProjectionMatrix ();
		}
	}		

	public bool GetGroundPosition(Vector2 screenPosition, out Vector2 groundPosition)
	{
		return CameraExtension.GetGroundPosition (camera, screenPosition, out groundPosition);
	}

	public Vector2 GetScreenPosition(Vector3 groundPosition)
	{
		// The depth component of the screen point is dropped when converting to Vector2.
		return camera.WorldToScreenPoint (groundPosition);
	}

    public GlCamera glCamera
    {
        get
        {
            // Adds the GlCamera component on first access.
            if (_glCamera == null)
            {
                _glCamera = gameObject.AddComponent<GlCamera>();
            }

            return _glCamera;
        }
    }

    private GlCamera _glCamera;

    public void SendZoom()
    {
      // Forwarded only while the active controller is orthographic.
      if (currentController.isOrthographic){
          currentController.SendZoom();
      }
    }

}
