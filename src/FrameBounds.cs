/*
 * Positions the attached camera each frame, also in edit mode, so that the target's bounds fill
 * the view. FocusCameraOnGameObjectReal keeps the camera's rotation. It builds one plane for each
 * side of the view frustum, slides each plane out to the bounds corner that bounds it on that
 * side, and intersects the opposite pairs into two lines. The camera goes to a point derived from
 * those lines. FocusCameraOnGameObject is a simpler variant that backs the camera off along its
 * forward axis by a distance computed from the field of view.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class FrameBounds : MonoBehaviour
{
	public Transform target;
	public Bounds bounds;
	public Transform tester;

	public float frameScaleFactor = 1;

	void Update()
	{
		if (target == null)
		{
			return;
		}
		FocusCameraOnGameObjectReal(bounds, GetComponent<Camera>(), target);
	}

	public static void FocusCameraOnGameObject(Bounds bounds, Camera camera, Transform target, float frameScaleFactor = 1f)
	{
		Vector3 maxSize = bounds.size;
		float radius = Mathf.Max(maxSize.x, maxSize.y, maxSize.z);

		// Uses the largest box size as the radius. For example, a size of (2,1,1) with a 60 degree
		// field of view gives 2 / sin 30° = 4, times frameScaleFactor.
		float distance = radius / Mathf.Sin(camera.fieldOfView * Mathf.Deg2Rad / 2f) * frameScaleFactor;
		// Used this to calculate distance http://answers.unity3d.com/questions/259611/focus-camera-on-gameobject-at-the-correct-distance.html

		var cameraDestination = target.transform.position + target.transform.TransformDirection(bounds.center);// Focus point in World Space
		// The camera keeps its viewing direction and backs away from the focus point, then turns
		// to face it.
		camera.transform.position = cameraDestination - camera.transform.forward * distance;
		camera.transform.LookAt(cameraDestination);
	}

	public static void FocusCameraOnGameObjectReal(Bounds bounds, Camera camera, Transform target)
	{
		var cameraDestination = target.transform.position + target.transform.TransformDirection(bounds.center);// Focus point in World Space
		// Directions of the rays through the midpoints of the top, bottom, left and right viewport
		// edges.
		Vector3 topDirection = camera.ViewportPointToRay(new Vector3(0.5f, 1, 0)).direction;
		Vector3 bottomDirection = camera.ViewportPointToRay(new Vector3(0.5f, 0, 0)).direction;
		Vector3 leftDirection = camera.ViewportPointToRay(new Vector3(0f, 0.5f, 0)).direction;
		Vector3 rightDirection = camera.ViewportPointToRay(new Vector3(1f, 0.5f, 0)).direction;

		Vector3 cameraRight = camera.transform.right;
		Vector3 cameraUp = camera.transform.up;

		// Each side plane contains its edge ray direction and the camera's right or up axis, and
		// passes through the focus point.
		Plane topSide = new Plane(Vector3.Cross(topDirection, cameraRight).normalized, cameraDestination); // Top plane
		Plane bottomSide = new Plane(Vector3.Cross(bottomDirection, -cameraRight).normalized, cameraDestination);// Bottom plane
		Plane leftSide = new Plane(Vector3.Cross(leftDirection, cameraUp).normalized, cameraDestination);// Left plane
		Plane rightSide = new Plane(Vector3.Cross(rightDirection, -cameraUp).normalized, cameraDestination);// Right plane

		Plane? topPlane = null;
		Plane? bottomPlane = null;
		Plane? leftPlane = null;
		Plane? rightPlane = null;

		Vector3 point = new Vector3();

		// The three low bits of i choose the sign on each axis, e.g. i = 5 (binary 101) gives (-x,
		// +y, -z) extents, so all eight corners are visited.
		for (int i = 0; i < 8; i++)
		{
			point.x = bounds.extents.x * (((i & 1) == 0) ? 1 : -1);
			point.y = bounds.extents.y * (((i & 2) == 0) ? 1 : -1);
			point.z = bounds.extents.z * (((i & 4) == 0) ? 1 : -1);

			// TransformDirection applies only the target's rotation, so the corner is placed
			// relative to the focus point without the target's scale.
			var globalPoint = target.transform.TransformDirection(point);
			var pointInSpace = cameraDestination + globalPoint;

			// For each corner, a plane parallel to this side is put through it. The one kept has
			// the focus point on its positive side and the greatest Plane.distance, so each side
			// ends with a single plane through one corner.
			Plane tmpPlane = new Plane(-topSide.normal, pointInSpace);
			if (tmpPlane.GetSide(cameraDestination) && ((topPlane == null) || (tmpPlane.distance > topPlane.Value.distance)))
				topPlane = tmpPlane;

			tmpPlane = new Plane(-bottomSide.normal, pointInSpace);
			if (tmpPlane.GetSide(cameraDestination) && ((bottomPlane == null) || (tmpPlane.distance > bottomPlane.Value.distance)))
				bottomPlane = tmpPlane;

			tmpPlane = new Plane(-leftSide.normal, pointInSpace);
			if (tmpPlane.GetSide(cameraDestination) && ((leftPlane == null) || (tmpPlane.distance > leftPlane.Value.distance)))
				leftPlane = tmpPlane;

			tmpPlane = new Plane(-rightSide.normal, pointInSpace);
			if (tmpPlane.GetSide(cameraDestination) && ((rightPlane == null) || (tmpPlane.distance > rightPlane.Value.distance)))
				rightPlane = tmpPlane;
		}

		// The lines where the top and bottom planes meet and where the left and right planes meet
		Vector3 horizontalLinePoint = Vector3.zero;
		Vector3 horizontalLineDirection = Vector3.zero;
		// Value requires that every side found at least one corner plane in the loop above.
		LinearAlgebraUtils.PlanePlaneIntersection(topPlane.Value, bottomPlane.Value, out horizontalLinePoint, out horizontalLineDirection);

		Vector3 verticalLinePoint = Vector3.zero;
		Vector3 verticalLineDirection = Vector3.zero;
		LinearAlgebraUtils.PlanePlaneIntersection(leftPlane.Value, rightPlane.Value, out verticalLinePoint, out verticalLineDirection);

		// Distance from the focus point to each of the two lines.
		float distance1 = LinearAlgebraUtils.ClosestDistance(horizontalLinePoint, horizontalLineDirection, cameraDestination);
		float distance2 = LinearAlgebraUtils.ClosestDistance(verticalLinePoint, verticalLineDirection, cameraDestination);

		Vector3 offset = new Vector3();
		// The line farther from the focus point is passed to ClosestPoint first, and its result
		// becomes the camera position.
		if (distance1 > distance2)
		{
			LinearAlgebraUtils.ClosestPoint(horizontalLinePoint, horizontalLineDirection, verticalLinePoint, verticalLineDirection, out offset);
		}
		else
		{
			LinearAlgebraUtils.ClosestPoint(verticalLinePoint, verticalLineDirection, horizontalLinePoint, horizontalLineDirection, out offset);
		}

		// Only the position is set; the rotation used to build the planes stays as it was.
		camera.transform.position = offset;
	}
}
