/*
 * Hover tint and drag forwarding for one rotation handle. It turns gray on enter and white on
 * exit, and passes drag start, move and end to the gizmo's rotation methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlanObjectGizmoRotator : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {

	private PlanObjectGizmo master;

	protected override void Awake() {
		// Expects the gizmo exactly two levels above this handle.
		master = transform.parent.parent.GetComponent<PlanObjectGizmo>();
	}

	public void OnPointerEnter(PointerEventData eventData) {
		GetComponent<Image>().color = Color.gray;
	}

	public void OnPointerExit (PointerEventData eventData) {
		GetComponent<Image> ().color = Color.white;
	}

	public void OnBeginDrag(PointerEventData eventData) {
		master.RotateStart(eventData);
	}

	public void OnDrag(PointerEventData eventData) {
		master.Rotate(eventData);
	}

	public void OnEndDrag(PointerEventData eventData) {
		master.RotateEnd(eventData);
	}
}
