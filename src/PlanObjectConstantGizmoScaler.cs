/*
 * Forwards drag events on one scale handle to the enclosing gizmo. At drag start it passes the
 * handle's serialized anchor, which selects the sides that move.
 */
using Zenderia;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenderia.Planner;

public class PlanObjectConstantGizmoScaler : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	[SerializeField]
	private Anchor anchor;

	private PlanObjectConstantGizmo master;

	protected override void Awake()
	{
		// Searches this object and then its ancestors.
		master = GetComponentInParent<PlanObjectConstantGizmo>();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		master.ScaleStart(eventData, anchor);
	}

	public void OnDrag(PointerEventData eventData)
	{
		master.Scale(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		master.ScaleEnd(eventData);
	}
}
