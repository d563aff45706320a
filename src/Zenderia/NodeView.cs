/*
 * Shows a plan node as a 3D transform placed at the view model's position3, plus a screen-space 2D
 * marker loaded from a resource prefab. Init and SetViewModel may run in either order, because
 * each one hands the view model to the marker if the other has already run. UpdateView and
 * LateUpdate keep the marker at the on-screen projection of the transform. Selection callbacks
 * change only the marker's highlight, and OnRemove destroys both objects.
 */
using UnityEngine;

namespace Zenderia
{
	public class NodeView : PlanElementView
	{
		public NodeView2d view2d{get;private set;}
		NodeViewModel viewModel;

		public override bool visible
		{
			set
			{
				// Only a real change touches the marker, and disabling the marker hides its image
				// through its OnDisable.
				if(_visible != value)
				{
					_visible = value;

					if(view2d!=null)
						view2d.enabled = value;
				}
			}
		}

		public void SetViewModel(NodeViewModel viewModel)
		{
			SetViewModelInterface(viewModel);
			this.viewModel = viewModel;
			if(view2d != null)
			{
				view2d.viewModel = viewModel;
			}
			UpdateView();
		}

		public override void RequestInspector()
		{
			viewModel.RequestInspector();
		}

		protected override void UpdateView()
		{
			transform.position = viewModel.position3;
			if(view2d != null)
			{
				view2d.SetPosition(transform.position);
			}
			base.UpdateView();
		}

		public override void OnRemove()
		{
			base.OnRemove();	
			if(view2d != null)
			{
				view2d.OnRemove();
				Destroy(view2d.gameObject);
			}
			Destroy(gameObject);
		}

		/// <summary>
		/// This runs every frame, so the marker follows camera movement even when the view model
		/// does not change.
		/// </summary>
		void LateUpdate()
		{
			if(view2d != null)
			{
				view2d.SetPosition(transform.position);
			}
		}

		public void Init(Transform parent)
		{
			GameObject prefab = Resources.Load<GameObject>("Prefabs/NodeView2d");
			GameObject view2dGo = Instantiate(prefab);
			view2d = view2dGo.GetComponent<NodeView2d>();
			view2d.transform.SetParent(parent, false);
			view2d.nodeView = GetComponent<Selectable>();
			view2d.viewModel = viewModel;
		}

		public override void Selected()
		{
			view2d.Selected();
		}

		public override void Deselected()
		{
			view2d.Deselected();
		}

		/// <summary>
		/// The imminent and failed states mirror the final ones: an imminent select or a failed
		/// deselect shows the marker selected, and the other two show it deselected.
		/// </summary>
		public override void SelectImminent()
		{
			view2d.Selected();
		}

		public override void SelectFailed()
		{
			view2d.Deselected();
		}

		public override void DeselectImminent()
		{
			view2d.Deselected();
		}

		public override void DeselectFailed()
		{
			view2d.Selected();
		}
	}
}
