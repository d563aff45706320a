/*
 * Provides a UI image that marks a plan node on screen, placed by projecting a world position
 * through the main camera into canvas units. Pointer events drive its look: hovering enlarges it
 * 1.5 times, and pressing makes it fully opaque. A release that PlanMain does not handle and that
 * is a single click starts a delayed selection. Dragging writes the pointer's world point back
 * into the view model.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;

namespace Zenderia
{
	public class NodeView2d : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IObjectIconsUser, IRemoveable
	{
		const float onOverScaleFactor = 1.5f;
		public Selectable nodeView;
		public NodeViewModel viewModel;
		UnityEngine.UI.Image image;
		bool pointerOver = false;
		public event UnityAction changed, removed;

		void Awake()
		{
			image = GetComponent<UnityEngine.UI.Image>();
			// The image must be cached before this call, because SetSelected, OnEnable and
			// OnDisable all use it; 75% alpha is the unselected look.
			SetSelected(false);
		}

		void OnEnable()
		{
			image.enabled = true;
		}

		void OnDisable()
		{
			image.enabled = false;
		}

		public void OnRemove()
		{
			if(removed != null) removed();
		}

		public void SetPosition(Vector3 worldPosition)
		{
			if(MainCamera.exists)
			{
				Vector3 screenPosition = MainCamera.Instance.camera.WorldToScreenPoint(worldPosition);		
				RectTransform rt = transform as RectTransform;
				// Multiplying by guiScaleInverse turns pixels into canvas units; for example, with
				// an inverse of 0.5, pixel (800, 600) becomes (400, 300).
				rt.anchoredPosition = new Vector2(screenPosition.x,screenPosition.y) * MainController.guiScaleInverse;
			}
		}

		#region EventListeners

		public void OnPointerEnter(PointerEventData eventData)
		{
			SetPointerOver(true);
			pointerOver = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			// The marker keeps its enlarged scale while the node is selected or being dragged;
			// Deselected or OnEndDrag shrinks it later.
			if(!nodeView.selected && !eventData.dragging)
			{
				SetPointerOver(false);
			}
			pointerOver = false;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			SetSelected(true);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if(!PlanMain.Instance.NodeView2dOnPointerClick(eventData))
			{
				// A clickCount of 2 or more schedules nothing, so only the first click of a double
				// click starts a selection.
				if(eventData.clickCount < 2)
				{
					StartCoroutine(DelayedSelection());
				}
			}
		}
		#endregion

		#region ClickDelayer

		public void Selected()
		{
			SetSelected(true);
		}

		public void Deselected()
		{
			SetPointerOver(false);
			SetSelected(false);
		}

		IEnumerator DelayedSelection()
		{
			// The selection is marked imminent at once and only requested after the event system's
			// repeat delay.
			SelectionManager.SelectImminent(nodeView);

			yield return new WaitForSeconds(EventSystemConfigurator.repeatDelay);

			SelectionManager.RequestSelection(nodeView);
		}
		#endregion


		#region DragListeners

		public void OnBeginDrag(PointerEventData eventData)
		{
			SelectionManager.RequestSelection(nodeView);
			MainController.currentAppMain.OnPlanElementDragStart();
		}

		public void OnDrag(PointerEventData eventData)
		{
			// The 2D pointer position becomes a Vector3 with z set to 0 before it is converted to
			// a world point.
			Vector3 worldPos = MainCamera.Instance.camera.ScreenToWorldPoint(eventData.position);		
			viewModel.position3 = worldPos;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			RectTransform rt = transform as RectTransform;
			rt.anchoredPosition = eventData.position * MainController.guiScaleInverse;
			MainController.currentAppMain.OnPlanElementDragEnd();
			// A false pointerOver means the pointer left during the drag, so the hover scale that
			// OnPointerExit kept is undone here.
			if(!pointerOver) SetPointerOver(false);
		}

		#endregion

		void SetPointerOver(bool over)
		{
			transform.localScale = over ? new Vector3(onOverScaleFactor, onOverScaleFactor, onOverScaleFactor) : Vector3.one;
		}

		void SetSelected(bool selected)
		{
			image.color = selected ? Color.white : new Color(1,1,1,0.75f);
		}

		#region IObjectIconsUser

		public Vector2? objectIconsPosition
		{
			get
			{
				return (transform as RectTransform).anchoredPosition;
			}
		}

		public ObjectIconsMenu.ObjectIconFeature GetFeatures()
		{
			return ObjectIconsMenu.ObjectIconFeature.Delete;
		}

		public void RequestRemove()
		{
			viewModel.RequestRemove();
		}

		#endregion
	}
}
