using UnityEngine;

namespace Zenderia
{
	/// <summary>
	/// Ties an object view to its plan element: the object is hidden along with the plan view, and
	/// selecting it in the plan places the plan object gizmo and the object icons menu on it.
	/// </summary>
	public class ObjectViewPlanElement : MonoBehaviour
	{
		PlanElementViewModel viewModel;
		PlanView planView;

		public void Init(PlanElementViewModel viewModel, PlanView planView)
		{
			this.viewModel = viewModel;
			this.planView = planView;
			planView.visibilityChanged += OnPlanVisibilityChanged;
		}

		void OnPlanVisibilityChanged(bool visible)
		{
			GetComponent<ObjectView>().parentVisible = visible;
		}

		public void Selected()
		{
			var main = MainController.currentAppMain as PlanMain;
			if (main != null)
			{
				PlanObjectGizmo.PlacePlanObjectGizmo(viewModel as IObjectViewModel);
				main.UpdateObjectIconMenuPosition(MainCamera.Instance.GetScreenPosition(transform.position));
			}
		}

		void OnDestroy()
		{
			if (planView != null)
			{
				planView.visibilityChanged -= OnPlanVisibilityChanged;
			}
		}
	}
}
