/*
 * Forwards one scale handle's drags to the nearest PlanObjectGizmo on this object or its
 * ancestors. The drag start is tagged with the handle's serialized anchor.
 */
using Zenderia;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenderia.Planner;

public class PlanObjectGizmoScaler : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{

	[SerializeField]
	private Anchor anchor;

	private PlanObjectGizmo master;

	protected override void Awake()
	{
		master = GetComponentInParent<PlanObjectGizmo>();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		master.ScaleStart(eventData, anchor);
	}

	public void OnDrag(PointerEventData eventData) {
		master.Scale(eventData);
	}

	public void OnEndDrag(PointerEventData eventData) {
		master.ScaleEnd(eventData);
	}
}
