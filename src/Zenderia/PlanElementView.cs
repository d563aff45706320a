namespace Zenderia
{
	/// <summary>
	/// Base of the views of native plan elements, the counterpart of PlanElementViewModel. Init hands
	/// it the plan view it belongs to; the selection callbacks do nothing unless a view overrides them.
	/// </summary>
	public abstract class PlanElementView : ViewBase, ISelectable, IInspectable
	{
		public PlanView planView { get; private set; }

		public virtual void Init(PlanView planView)
		{
			this.planView = planView;
		}

		public virtual void Selected()
		{
		}

		public virtual void Deselected()
		{
		}

		public virtual void SelectImminent()
		{
		}

		public virtual void SelectFailed()
		{
		}

		public virtual void DeselectImminent()
		{
		}

		public virtual void DeselectFailed()
		{
		}

		public abstract void RequestInspector();
	}
}
