/*
 * Frames one plan object at the object's position, without camera-dependent handle sizing.
 * PlacePlanObjectGizmo lazily instantiates the shared instance, activates it and binds the target.
 * The target's changed event then keeps position, rotation and size current, while handle
 * visibility is decided once per SetTarget. Rotator and scaler components call the Start, drag and
 * End methods in order, and End hands over to PlannerInterface.endInteraction.
 */
using Zenderia;
using Zenderia.Planner;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlanObjectGizmo : UIBehaviour
{
	#region MonoBehaviour

	/// <summary>
	/// Created on the first PlacePlanObjectGizmo call; DisableForTarget does nothing until then.
	/// </summary>
	private static PlanObjectGizmo _instance;

	#endregion MonoBehaviour

	#region AppearanceVariable

	[SerializeField]
	protected GameObject rotators;

	[SerializeField]
	protected GameObject scalers;
	[SerializeField]
	protected GameObject[] scalersNonX;

	#endregion AppearanceVariable

	#region Control Variable

	/// <summary>
	/// UnsetTarget unhooks this object's events but keeps the reference.
	/// </summary>
	private IObjectViewModel target;

	#region Move / Rotate

	private Vector3 worldStartPoint;
	private Vector2 localStartPoint;

	#endregion Move / Rotate

	#region Scale

	private Anchor scaleAnchor;
	private Vector3 scaleMask;
	private Vector3 oldDimensions;

	#endregion Scale

	#endregion Control Variable

	#region PlanElementChanged

	public static void PlacePlanObjectGizmo(IObjectViewModel target)
	{
		if (_instance == null)
		{
			_instance = Instantiate(Resources.Load<PlanObjectGizmo>("Prefabs/PlanObjectGizmo"));
		}
		_instance.gameObject.SetActive(true);
		_instance.SetTarget(target);
	}

	public static void DisableForTarget(IObjectViewModel target)
	{
		if (_instance != null)
		{
			_instance.Disable(target);
		}
	}

	public void Disable(IObjectViewModel target = null)
	{
		// Null disables unconditionally; a non-null argument disables only when it matches the
		// current target.
		if (target == null || this.target == target)
		{
			UnsetTarget();
			gameObject.SetActive(false);
		}
	}

	public void SetTarget(IObjectViewModel target)
	{
		UnsetTarget();
		this.target = target;
		transform.position = target.position;
		// Visibility is read only here. A later lock or capability change on the target does not
		// update the handles until SetTarget runs again.
		bool isGizmoVisible = !target.isLocked;
		bool scalersVisible = isGizmoVisible && target.scalable;
		scalers.gameObject.SetActive(scalersVisible);
		if (scalersVisible)
		{
			var wallObject = target.isWallSection;
			for (int i = 0; i < scalersNonX.Length; i++)
			{
				scalersNonX[i].SetActive(!wallObject);
			}
		}

		rotators.gameObject.SetActive(isGizmoVisible && target.rotatable);
		// Runs once before subscribing, so the frame fits the object immediately.
		TargetUpdated();
		target.changed += TargetUpdated;
		target.removed += TargetRemoved;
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
		transform.position = target.position;
		// Tilting 90° about X lays the rect flat, so the yaw becomes a turn about its Z. The size
		// set next adds 0.3 to each axis of the converted footprint, e.g. (2, 1) becomes (2.3,
		// 1.3).
		transform.rotation = Quaternion.Euler(90, 0, -target.rotation);
		(transform as RectTransform).sizeDelta = target.dimensions.V3toV2() + new Vector2(0.3f, 0.3f);
	}

	private void TargetRemoved()
	{
		// Reached from the target's removed event; it disables unconditionally.
		Disable();
	}

	#endregion PlanElementChanged

	#region Rotation Control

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

		float angle = LinearAlgebraUtils.Angle(localStartPoint, localEndPoint);
		Quaternion rotatedLocal = transform.rotation * Quaternion.Euler(0, 0, -angle);

		// Turns the gizmo at once, without waiting for the target to report the change.
		transform.rotation = rotatedLocal;
		// Removing the 90° tilt leaves only yaw, so eulerAngles.y, in [0, 360), becomes the
		// target's rotation.
		target.rotation = (rotatedLocal * Quaternion.Euler(-90.0f, 0.0f, 0.0f)).eulerAngles.y;

	}

	#endregion Rotation

	#region Scale

	public void ScaleStart(PointerEventData eventData, Anchor anchor)
	{
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localPoint);
		worldStartPoint = transform.TransformPoint(localPoint);

		scaleAnchor = anchor;
		scaleMask = GetScaleMaskVector(anchor);
		// Each step adds to these start dimensions, so the deltas do not compound over the drag.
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

		// Current minus start, in rect space. Local y runs along the depth, so it is moved into z,
		// with signs from the mask. Example with Anchor.Right, mask (-1,0,0): dragging -0.5 in
		// local x gives -0.5 * -1 = 0.5, so the width grows by 0.5.
		Vector3 diff = (Vector3)localEndPoint - transform.InverseTransformPoint(worldStartPoint);
		float tempY = diff.y * scaleMask.z;
		diff.x *= scaleMask.x;
		diff.y = diff.z * scaleMask.y;
		diff.z = tempY;

		Vector3 newDimensions = oldDimensions + diff;
		target.SetDimensions(newDimensions, scaleAnchor);
	}

	/// <summary>
	/// Every mask has y 0, so dragging never changes the height. An unlisted anchor gives zero and
	/// leaves the dimensions unchanged.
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

	#endregion Scale
}
