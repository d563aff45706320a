/*
 * Shows one shared frame over a selected plan object and turns drags on its rotate and scale
 * handles into changes on that object. The instance is created lazily from a Resources prefab and
 * stays inactive until SetTarget activates it. SetTarget hooks the target's changed and removed
 * events, so TargetUpdated keeps position, rotation, size and handle visibility in step with the
 * object. A static camera controller's changed event drives UpdateView, which resizes the handle
 * graphics with the orthographic size. Handle components call the Start, drag and End methods in
 * that order, and each End also calls PlannerInterface.endInteraction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Zenderia;
using Zenderia.Planner;

public class PlanObjectConstantGizmo : UIBehaviour
{

	/// <summary>
	/// Shared by all static entry points. Disable and DisableForTarget do nothing while it is null,
	/// so they never create the gizmo.
	/// </summary>
	private static PlanObjectConstantGizmo _instance;

	/// <summary>
	/// Static, so it is not tied to any one instance; OnDestroy unhooks UpdateView from it.
	/// </summary>
	private static OrthoBoundsCameraController _cameraController;

	public static PlanObjectConstantGizmo Instance {
		get {
			if (_instance == null)
			{
				// The prefab is loaded only on first access. It starts inactive, so nothing shows
				// until SetTarget runs.
				_instance = Instantiate(Resources.Load<PlanObjectConstantGizmo>("Prefabs/PlanObjectConstantGizmo"));
				_instance.gameObject.SetActive(false);
			}
			return _instance;
		}
	}

	public void SetCameraController(OrthoBoundsCameraController cameraController)
	{
		_cameraController = cameraController;
		// From here on UpdateView runs on every camera change; SetTarget also calls it directly.
		_cameraController.changed += UpdateView;
	}

	void OnDestroy()
	{
		if (_cameraController != null)
		{
			_cameraController.changed -= UpdateView;
		}
		UnsetTarget();
	}

	#region AppearanceConstant

	[SerializeField]
	private GameObject rotators;
	[SerializeField]
	private GameObject[] constantRotators;
	[SerializeField]
	private GameObject scalers;
	[SerializeField]
	private GameObject[] constantScalers;
	[SerializeField]
	private GameObject[] scalersNonX;

	/// <summary>
	/// Added to the target's converted footprint, so the frame is larger than the object: a
	/// footprint of (2, 1) gives a rect of (2.258, 1.258).
	/// </summary>
	Vector2 SIZE_OFFSET = new Vector2(0.258f, 0.258f);
	/// <summary>
	/// Lifts the gizmo slightly above the point returned by GetGizmoPosition2d.
	/// </summary>
	private const float MIN_POSITION_Y = 0.01f;

	protected void UpdateView()
	{
		// Handle scale is proportional to the ortho size. For example, orthoSize 12 with guiScale
		// 1 gives 2. Handles therefore grow in world units as the camera zooms out and keep the
		// same size on screen.
		float size = _cameraController.orthoSize * MainController.guiScale / 6;
		for (int i = 0; i < constantRotators.Length; i++)
		{
			constantRotators[i].transform.localScale = new Vector3(size, size, 1);
		}
		for (int i = 0; i < constantScalers.Length; i++)
		{
			constantScalers[i].transform.localScale = new Vector3(size, size, 1);
		}
	}

	#endregion AppearanceConstant

	#region Control Constant

	/// <summary>
	/// The object currently framed. UnsetTarget removes its handlers but leaves this field set.
	/// </summary>
	private IObjectViewModel target;

	public static void Disable()
	{
		if (_instance != null)
		{
			_instance.DisableInternal();
		}
	}

	public static void DisableForTarget(IObjectViewModel target)
	{
		if (_instance != null)
		{
			_instance.DisableInternal(target);
		}
	}

	private void DisableInternal(IObjectViewModel target = null)
	{
		// A null argument disables unconditionally. A non-null one disables only when it is the
		// current target, so removing some other object leaves this gizmo alone.
		if (target == null || this.target == target)
		{
			UnsetTarget();
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The view is updated before the handlers are attached, so the gizmo is positioned even if no
	/// change event ever fires. A previous target is unhooked first.
	/// </summary>
	public void SetTarget(IObjectViewModel target)
	{
		UnsetTarget();
		this.target = target;
		gameObject.SetActive(true);
		TargetUpdated();
		target.changed += TargetUpdated;
		target.removed += TargetRemoved;
		// Reads _cameraController, so SetCameraController must have been called before the first
		// SetTarget.
		UpdateView();
	}

	private void UnsetTarget()
	{
		if (target != null)
		{
			target.changed -= TargetUpdated;
			target.removed -= TargetRemoved;
		}
	}

	private void TargetUpdated()
	{
		// A locked object shows neither handle group. Rotators also need rotatable, and scalers
		// need scalable.
		bool isGizmoVisible = !target.isLocked;
		rotators.gameObject.SetActive(isGizmoVisible && target.rotatable);
		bool scalersVisible = isGizmoVisible && target.scalable;
		scalers.gameObject.SetActive(scalersVisible);
		// While the scalers are hidden, scalersNonX keep whatever active state they had.
		if (scalersVisible)
		{
			var wallObject = target.isWallSection;
			for (int i = 0; i < scalersNonX.Length; i++)
			{
				// For wall sections, only the scale handles outside scalersNonX stay active.
				scalersNonX[i].SetActive(!wallObject);
			}
		}

		transform.position = target.view.GetGizmoPosition2d() + new Vector3(0.0f, MIN_POSITION_Y, 0.0f);
		// The 90° tilt about X lays the rect in the ground plane, so the target's yaw becomes a
		// turn about the rect's own Z.
		transform.rotation = Quaternion.Euler(90, 0, -target.rotation);
		(transform as RectTransform).sizeDelta = target.dimensions.V3toV2() + SIZE_OFFSET;
	}

	private void TargetRemoved()
	{
		// Called from the target's removed event; it disables without any target check.
		DisableInternal();
	}

	#endregion Control Constant

	#region Rotation

	/// <summary>
	/// Press point in the rect's local space, kept for the whole drag as the reference for the
	/// angle.
	/// </summary>
	private Vector2 localStartPoint;

	public void RotateStart(PointerEventData eventData)
	{
		RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localStartPoint);
	}

	public void Rotate(PointerEventData eventData)
	{
		UpdateRotate(eventData);
	}

	public void RotateEnd(PointerEventData eventData)
	{
		UpdateRotate(eventData);
		Zenderia.Planner.PlannerInterface.endInteraction();
	}

	private void UpdateRotate(PointerEventData eventData)
	{

		Vector2 localEndPoint;
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localEndPoint))
		{
			// no valid point on plane detected
			return;
		}

		// The angle between the press point and the current point, as returned by
		// LinearAlgebraUtils.Angle, is applied on top of the gizmo's current rotation.
		float angle = LinearAlgebraUtils.Angle(localStartPoint, localEndPoint);
		Quaternion rotatedLocal = transform.rotation * Quaternion.Euler(0, 0, -angle);

		// Undoing the 90° tilt leaves a pure yaw, so eulerAngles.y, in [0, 360), becomes the
		// object's rotation. The gizmo itself turns only when the target's changed event reruns
		// TargetUpdated.
		target.rotation = (rotatedLocal * Quaternion.Euler(-90.0f, 0.0f, 0.0f)).eulerAngles.y;
	}

	#endregion Rotation

	#region Scaling

	private Vector3 worldStartPoint;
	private Zenderia.Planner.Anchor scaleAnchor;
	private Vector3 scaleMask;
	private Vector3 oldDimensions;

	public void ScaleStart(PointerEventData eventData, Zenderia.Planner.Anchor anchor)
	{
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localPoint);
		// Stored in world space so it can be re-expressed in the rect's local space at each drag
		// step.
		worldStartPoint = transform.TransformPoint(localPoint);

		scaleAnchor = anchor;
		scaleMask = GetScaleMaskVector(anchor);
		// Every drag step adds its delta to these start dimensions rather than to the latest ones,
		// so the deltas do not compound.
		oldDimensions = target.dimensions;
	}

	public void Scale(PointerEventData eventData)
	{
		UpdateScale(eventData);
	}

	public void ScaleEnd(PointerEventData eventData)
	{
		UpdateScale(eventData);
		Zenderia.Planner.PlannerInterface.endInteraction();
	}

	private void UpdateScale(PointerEventData eventData)
	{
		Vector2 localEndPoint;
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localEndPoint))
		{
			// no valid point on plane detected
			return;
		}

		// Start minus current, in rect space. The rect's local y runs along the object's depth, so
		// the swizzle moves it into z and the z slot into y, each multiplied by the mask. Example
		// with Anchor.Right, mask (-1,0,0): dragging +0.5 in local x gives -0.5 * -1 = 0.5, so the
		// width grows by 0.5.
		Vector3 diff = transform.InverseTransformPoint(worldStartPoint) - (Vector3)localEndPoint;
		float tempY = diff.y * scaleMask.z;
		diff.x *= scaleMask.x;
		diff.y = diff.z * scaleMask.y;
		diff.z = tempY;

		Vector3 newDimensions = oldDimensions + diff;
		target.SetDimensions(newDimensions, scaleAnchor);
	}

	/// <summary>
	/// Gives the axis and sign for each dragged handle. Every mask has y 0, so the height never
	/// changes. An unlisted anchor gives zero, which leaves the dimensions as they were.
	/// </summary>
	private static Vector3 GetScaleMaskVector(Anchor anchor)
	{
		switch (anchor)
		{
			case Anchor.Back: return Vector3.forward;
			case Anchor.Front: return Vector3.back;
			case Anchor.Left: return Vector3.right;
			case Anchor.Right: return Vector3.left;
			case Anchor.BackLeft: return new Vector3(1, 0, 1);
			case Anchor.BackRight: return new Vector3(-1, 0, 1);
			case Anchor.FrontLeft: return new Vector3(1, 0, -1);
			case Anchor.FrontRight: return new Vector3(-1, 0, -1);
			default: return Vector3.zero;
		}
	}

	#endregion Scaling
}
