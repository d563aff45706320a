/*
 * A plan text label drawn as an InputField on the GUI canvas and pinned on screen to its view
 * model's world position. LateUpdate reprojects position3 through the main camera every frame, and
 * drags write the pointer's world point back into position3. Edits are gathered in changedText and
 * hasChanged. They reach the view model only through ApplyChangesToModel, on deselection or end of
 * editing, which then ends the planner interaction. Selection pushes this view onto
 * MainController's active text input and deselection pops it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using Zenderia;
using Zenderia.Planner;

namespace Zenderia
{
	public class TextView2d : PlanElementView, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IObjectIconsUser
	{
		/// <summary>
		/// Must be assigned on the prefab; nearly every method dereferences it.
		/// </summary>
		[SerializeField]
		private InputField textContent;
		/// <summary>
		/// Shadows the base class's selectable property with a value cached in Init.
		/// </summary>
		private Selectable selectable;
		private bool dragging;
		private bool pointerOver;
		private bool hasChanged;
		private string changedText = string.Empty;
		private const int PIXELS_PER_CHARACTER = 15;

		Coroutine selectRoutine;

		#region ViewModel
		public new TextViewModel viewModel
		{
			get;
			private set;
		}


		public void SetViewModel(TextViewModel viewModel)
		{
	        SetViewModelInterface(viewModel);
			this.viewModel = viewModel;
		}
		#endregion

		public override void RequestInspector()
		{
			viewModel.RequestInspector();
		}

		/// <summary>
		/// A label that is not interactive takes no taps or drags; they reach the plan beneath.
		/// </summary>
		public override bool interactive
		{
			set
			{
				base.interactive = value;
				textContent.textComponent.raycastTarget = value;
			}
		}

		/// <summary>
		/// Starts unselected; because hasChanged is still false, this does not touch the view
		/// model, which may not be set yet.
		/// </summary>
		void Awake()
		{
			SetSelected(false);
		}

		/// <summary>
		/// Scales by the same factor SetPosition applies to screen coordinates.
		/// </summary>
		public override void Init(PlanView planView)
		{
			base.Init(planView);
			selectable = GetComponent<Selectable>();
			var scale = MainController.guiScaleInverse;
			transform.localScale = new Vector3(scale, scale, scale);
		}

		/// <summary>
		/// Does not call the base, so the base changed event is not raised from here.
		/// </summary>
		protected override void UpdateView()
		{
			textContent.text = viewModel.textContent;
			UpdateInputFieldWidth();
			SetPosition(viewModel.position3);
		}

		/// <summary>
		/// Runs after the frame's Update calls, so the label follows camera movement made in them.
		/// </summary>
		void LateUpdate()
		{
			SetPosition(viewModel.position3);
		}

		public void SetPosition(Vector3 worldPosition)
		{
			// Screen pixels are scaled into canvas units; with guiScaleInverse 0.5, a point at
			// (300, 200) becomes (150, 100). Without a main camera the label stays where it was.
			if (MainCamera.exists)
				(transform as RectTransform).anchoredPosition = MainCamera.Instance.camera.WorldToScreenPoint(worldPosition) * MainController.guiScaleInverse;
		}

		#region InputField Behaviour

		public void OnPointerEnter(PointerEventData eventData)
		{
			SetPointerOver(true);
			pointerOver = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			// The highlight is kept while the label is selected or being dragged.
			if (!selectable.selected && !dragging)
				SetPointerOver(false);

			pointerOver = false;
		}

		public override void Selected()
		{
			SetSelected(true);
			textContent.ActivateInputField();
			textContent.Select();
		}

		public override void Deselected()
		{
			// Text that is empty or whitespace only is replaced by the placeholder "Enter text".
			string trimmed = textContent.text.RemoveWhitespace();
			if (trimmed.Length < 1)
				textContent.text = "Enter text";

			SetPointerOver(false);
			SetSelected(false);
		}

		/// <summary>
		/// Same as Deselected but without the placeholder check.
		/// </summary>
		public override void DeselectImminent()
		{
			SetPointerOver(false);
			SetSelected(false);
		}

		/// <summary>
		/// Restores the selected state when a deselection is refused.
		/// </summary>
		public override void DeselectFailed()
		{
			SetSelected(true);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			SetSelected(true);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			SetSelected(true);
			SelectionManager.RequestSelection(selectable);
		}

		IEnumerator DelayedSelection()
		{
			yield return new WaitForSeconds(EventSystemConfigurator.repeatDelay);
			SelectionManager.RequestSelection(selectable);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			SelectionManager.RequestSelection(selectable);
			MainController.currentAppMain.OnPlanElementDragStart();
			dragging = true;
			// Stops the drag from also editing the text.
			textContent.interactable = false;
		}

		public void OnDrag(PointerEventData eventData)
		{
			// The screen position has z 0 here; the next LateUpdate moves the label to the new
			// position3.
			Vector3 cameraWorldPoint = MainCamera.Instance.camera.ScreenToWorldPoint(eventData.position);
			viewModel.position3 = cameraWorldPoint;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			(transform as RectTransform).anchoredPosition = eventData.position * MainController.guiScaleInverse;
			MainController.currentAppMain.OnPlanElementDragEnd();
			dragging = false;
			textContent.interactable = true;

			// Clears the highlight if the pointer left during the drag.
			if (!pointerOver)
				SetPointerOver(false);
		}

		void SetPointerOver(bool over)
		{
		}

		/// <summary>
		/// The field is editable only while selected; deselecting pops the input and commits any
		/// pending edit.
		/// </summary>
		void SetSelected(bool selected)
		{
			textContent.interactable = selected;

			if (selected)
			{
				MainController.PushTextInputActive(this);
			}
			else
			{
				MainController.PopTextInputActive(this);
				ApplyChangesToModel();
			}
		}

		public Vector2? objectIconsPosition
	    {
	        get 
			{ 
				// Right of the text's centre by half its preferred width plus 10, and 10 lower:
				// preferredWidth 80 gives an offset of (50, -10).
				return (transform as RectTransform).anchoredPosition + new Vector2(textContent.textComponent.preferredWidth/2f + 10f, -10f);
			}
	    }

	    public ObjectIconsMenu.ObjectIconFeature GetFeatures()
	    {
	        return ObjectIconsMenu.ObjectIconFeature.Delete;
	    }

	    public void InputFieldOnValueChanged(string newText)
		{
			// Ignores changes until the plan view model is initialized, so filling the text during
			// setup is not counted as an edit.
			if(planView != null && planView.viewModel != null && planView.viewModel.initialized)
	        {

				// Typing back the model's own text clears the pending change.
				hasChanged = !viewModel.textContent.Equals(newText);

				if (hasChanged)
					changedText = newText;

				UpdateInputFieldWidth();

			}
		}

		public void InputFieldOnEndEdit()
		{

			MainController.PopTextInputActive(this);

			ApplyChangesToModel();
		}

		public void InputFieldOnSubmit()
		{
			MainController.PushTextInputActive(this);
		}

		/// <summary>
		/// Width grows with the character count but never falls below 10 characters: "Hello" gives
		/// 150, and 20 characters give 300.
		/// </summary>
		void UpdateInputFieldWidth()
		{
			int length = textContent.text.Length;
			if (length < 10)
				length = 10;

			GetComponent<LayoutElement>().preferredWidth = length * PIXELS_PER_CHARACTER;
		}

		void ApplyChangesToModel()
		{
			// The flag is cleared first, so the model write and endInteraction happen once per
			// pending edit.
			if (hasChanged)
			{
				hasChanged = false;
				viewModel.textContent = changedText;

				Zenderia.Planner.PlannerInterface.endInteraction();
			}
		}

		public override void OnRemove()
	    {
			base.OnRemove();
			// Runs after the base has unhooked the view model and raised removed.
			Object.Destroy(gameObject);
		}

		#endregion InputField Behaviour
	}
}
