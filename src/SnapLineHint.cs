/*
 * Marks a docking spot that can lie anywhere along a segment. lineFrom and lineTo are the
 * world-space endpoints used to pick a point from the pointer's screen position, and positionFrom
 * and positionTo are the positions interpolated by the factor that picking yields.
 */
using UnityEngine;
using Zenderia.Configurator;

public class SnapLineHint : SnapHint
{
	public Quaternion globalRotation;

	public Vector3 positionFrom;
	public Vector3 positionTo;

	public Vector3 lineFrom;
	public Vector3 lineTo;

	/// <summary>
	/// Both endpoints are projected to the screen, and the factor t that ScreenElement.SqrDistance
	/// reports for the pointer against that screen segment is mapped onto positionFrom to
	/// positionTo.
	/// </summary>
	public Vector3 GetSnapPositionOnLine(Camera cam, Vector2 pointerPosition)
	{
		ScreenLine screenLine = new ScreenLine();
		screenLine.start = cam.WorldToScreenPoint(lineFrom);
		screenLine.end = cam.WorldToScreenPoint(lineTo);
		float t;
		ScreenElement.SqrDistance(pointerPosition, screenLine, out t);
		return GetLocalPositionOnLine(t);
	}

	Vector3 GetLocalPositionOnLine(float factor)
	{
		return positionFrom + (positionTo - positionFrom) * factor;
	}

	public override void Snap(bool instant)
	{
		// Without a pointer, the midpoint is used: from (0,0,0) to (2,0,0), factor 0.5 gives
		// (1,0,0), which is then converted into the parent's local space.
		Vector3 localPos = GetLocalPositionOnLine(0.5f);
		localPos = parentComponent.transform.InverseTransformPoint(localPos);
		SnapAtPosition(instant, localPos);
    }

    public void SnapAtPosition(bool instant, Vector3 position)
    {
        ConfiguratorInterface.DockTargetToHint(preview.originalComponent, parentComponent,
			childDockId, parentDockId, instant, position);
    }
}
