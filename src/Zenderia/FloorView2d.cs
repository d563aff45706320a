/*
 * Shows a floor's area as a screen-space text label in the current unit. Each frame it repositions
 * the label over a point inside the floor. It follows the view model's changed and removed events
 * and unsubscribes and destroys itself on removal.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenderia.Planner;

namespace Zenderia {

public class FloorView2d : MonoBehaviour {
    public FloorViewModel viewModel { get; private set; }
    [SerializeField] Text text;
    private Vector3 textPosition;

    public void Init(PlanView planView) {
    }

    public void SetViewModel(FloorViewModel viewModel) {
        this.viewModel = viewModel;
        viewModel.changed += UpdateView;
        viewModel.removed += OnRemove;

		float curInverseGUIScale = MainController.guiScaleInverse;
        // The label is scaled by the inverse GUI scale.
        text.rectTransform.localScale = new Vector3(curInverseGUIScale, curInverseGUIScale, curInverseGUIScale);
    }

	void LateUpdate() {
		if (viewModel != null && MainCamera.exists) {
			(transform as RectTransform).anchoredPosition = MainCamera.Instance.camera.WorldToScreenPoint(textPosition) * MainController.guiScaleInverse;
		}
	}

    private void UpdateView() {
        textPosition = viewModel.randomPositionInside.V2toV3();
        UpdateAreaText();
    }

    public void UnitChanged() {
        UpdateAreaText();
    }

    public void UpdateAreaText() {
        text.text = PlannerInterface.formatSquareMMValueToUnitString(viewModel.area, MainController.plannerSettings.unit);
    }

    public void ShowAreaChanged(bool showArea) {
        gameObject.SetActive(showArea);
    }

    void OnRemove() {
        viewModel.removed -= OnRemove;
        viewModel.changed -= UpdateView;
        Destroy(gameObject);
    }
}

} // namespace Zenderia
