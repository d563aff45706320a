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

	/// <summary>
	/// Backs the camera along its own forward until the largest bounds side fits in the vertical
	/// field of view.
	/// </summary>
	public static void FocusCameraOnGameObject(Bounds bounds, Camera camera, Transform target, float frameScaleFactor = 1f)
	{
		Vector3 maxSize = bounds.size;
		float radius = Mathf.Max(maxSize.x, maxSize.y, maxSize.z);

		// Example: size 2 with 60 degree field of view gives 2 / sin(30°) = 4, times
		// frameScaleFactor.
		float distance = radius / Mathf.Sin(camera.fieldOfView * Mathf.Deg2Rad / 2f) * frameScaleFactor;
		// Used this to calculate distance http://answers.unity3d.com/questions/259611/focus-camera-on-gameobject-at-the-correct-distance.html

		var cameraDestination = target.transform.position + target.transform.TransformDirection(bounds.center);// Focus point in World Space
		camera.transform.position = cameraDestination - camera.transform.forward * distance;
		camera.transform.LookAt(cameraDestination);
	}

	/// <summary>
	/// Moves the camera so the rotated bounds corners touch the view edges; bounds.center is read
	/// as a direction from the target.
	/// </summary>
	public static void FocusCameraOnGameObjectReal(Bounds bounds, Camera camera, Transform target)
	{
		var cameraDestination = target.transform.position + target.transform.TransformDirection(bounds.center);// Focus point in World Space
		// Rays through the middle of each screen edge give the directions of the four frustum side
		// planes.
		Vector3 bottomLeft = camera.ViewportPointToRay(new Vector3(0.5f, 1, 0)).direction;
		Vector3 bottomRight = camera.ViewportPointToRay(new Vector3(0.5f, 0, 0)).direction;
		Vector3 topLeft = camera.ViewportPointToRay(new Vector3(0f, 0.5f, 0)).direction;
		Vector3 topRight = camera.ViewportPointToRay(new Vector3(1f, 0.5f, 0)).direction;

		Vector3 cameraRight = camera.transform.right;
		Vector3 cameraUp = camera.transform.up;

		Plane LNormal = new Plane(Vector3.Cross(bottomLeft, cameraRight).normalized, cameraDestination); // Left plane
		Plane RNormal = new Plane(Vector3.Cross(bottomRight, -cameraRight).normalized, cameraDestination);// Right plane
		Plane TNormal = new Plane(Vector3.Cross(topLeft, cameraUp).normalized, cameraDestination);// Bottom plane
		Plane BNormal = new Plane(Vector3.Cross(topRight, -cameraUp).normalized, cameraDestination);// Top plane

		Plane? lPlane = null;
		Plane? rPlane = null;
		Plane? tPlane = null;
		Plane? bPlane = null;

		Vector3 point = new Vector3();

		// The bits of i pick the sign of each extent, covering all eight box corners once.
		for (int i = 0; i < 8; i++)
		{
			point.x = bounds.extents.x * (((i & 1) == 0) ? 1 : -1);
			point.y = bounds.extents.y * (((i & 2) == 0) ? 1 : -1);
			point.z = bounds.extents.z * (((i & 4) == 0) ? 1 : -1);

			var globalPoint = target.transform.TransformDirection(point);
			var pointInSpace = cameraDestination + globalPoint;

			Plane tmpPlane = new Plane(-LNormal.normal, pointInSpace);
			// For each side, keeps the corner plane farthest out that still faces the focus point,
			// i.e. the outermost corner on that side.
			if (tmpPlane.GetSide(cameraDestination) && ((lPlane == null) || (tmpPlane.distance > lPlane.Value.distance)))
				lPlane = tmpPlane;

			tmpPlane = new Plane(-RNormal.normal, pointInSpace);
			if (tmpPlane.GetSide(cameraDestination) && ((rPlane == null) || (tmpPlane.distance > rPlane.Value.distance)))
				rPlane = tmpPlane;

			tmpPlane = new Plane(-TNormal.normal, pointInSpace);
			if (tmpPlane.GetSide(cameraDestination) && ((tPlane == null) || (tmpPlane.distance > tPlane.Value.distance)))
				tPlane = tmpPlane;

			tmpPlane = new Plane(-BNormal.normal, pointInSpace);
			if (tmpPlane.GetSide(cameraDestination) && ((bPlane == null) || (tmpPlane.distance > bPlane.Value.distance)))
				bPlane = tmpPlane;
		}

		// Diagonals for later
		Vector3 TRCorner = Vector3.zero;
		Vector3 BLCorner = Vector3.zero;
		// Nullable Value throws if no corner produced a plane for a side.
		LinearAlgebraUtils.PlanePlaneIntersection(lPlane.Value, rPlane.Value, out TRCorner, out BLCorner);

		Vector3 TLCorner = Vector3.zero;
		Vector3 BRCorner = Vector3.zero;
		LinearAlgebraUtils.PlanePlaneIntersection(tPlane.Value, bPlane.Value, out TLCorner, out BRCorner);

		float distance1 = LinearAlgebraUtils.ClosestDistance(TRCorner, BLCorner, cameraDestination);
		float distance2 = LinearAlgebraUtils.ClosestDistance(TLCorner, BRCorner, cameraDestination);

		Vector3 offset = new Vector3();
		// The final position comes from the closest point between the two plane-intersection
		// lines, using the pair farther from the focus.
		if (distance1 > distance2)
		{
			LinearAlgebraUtils.ClosestPoint(TRCorner, BLCorner, TLCorner, BRCorner, out offset);
		}
		else
		{
			LinearAlgebraUtils.ClosestPoint(TLCorner, BRCorner, TRCorner, BLCorner, out offset);
		}

		camera.transform.position = offset;
	}
}
