/*
 * Forwards drag events on one rotation handle to the gizmo. It tints the handle gray while the
 * pointer is over it and white when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlanObjectConstantGizmoRotator : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{

	private PlanObjectConstantGizmo master;

	protected override void Awake()
	{
		// Takes the gizmo from the great-grandparent, so this handle must sit exactly three levels
		// below it.
		master = transform.parent.parent.parent.GetComponent<PlanObjectConstantGizmo>();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		GetComponent<Image>().color = Color.gray;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		GetComponent<Image>().color = Color.white;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		master.RotateStart(eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		master.Rotate(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		master.RotateEnd(eventData);
	}
}
