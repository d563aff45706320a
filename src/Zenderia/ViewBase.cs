using UnityEngine;
using UnityEngine.Events;

namespace Zenderia
{
	/// <summary>
	/// The view and ViewModel base classes allow developers to organize their views and view models
	/// in a hierarchy. Views also implement the interfaces ObjectIconUser and hover type classes which you must then
	/// override also Override selectable handlers if your class supports them. View base does not know anything 
	/// about the getter and setter methods in ViewModel base.
	/// </summary>
	public abstract class ViewBase : MonoBehaviour
	{
		protected bool _editable;
		protected bool _visible = true;
		protected bool _interactive = true;

		#region ViewModel

		public IViewModel viewModel
		{
			get;
			private set;
		}

		/// <summary>
		/// Subscribes to the model; the matching unsubscribes are in OnRemove and OnDestroy, which
		/// both run safely because removing a missing delegate is harmless.
		/// </summary>
		public virtual void SetViewModelInterface(IViewModel viewModel)
		{
			this.viewModel = viewModel;
			viewModel.changed += UpdateView;
			viewModel.removed += OnRemove;
		}

		#endregion

		/// <summary>
		/// Default visibility toggles this object's renderers rather than deactivating it, so
		/// scripts keep running.
		/// </summary>
		public virtual bool visible
		{
			get
			{
				return _visible;
			}
			set
			{
				if (_visible != value)
				{
					_visible = value;
					// The trailing false is passed through as given; its meaning is set by
					// SetAllRenderersEnabled.
					RendererUtils.SetAllRenderersEnabled(value, transform, false);
				}
			}
		}

		public virtual bool editable
		{
			get
			{
				return _editable;
			}
			set
			{
				_editable = value;
			}
		}

		public virtual bool interactive
		{
			get
			{
				return _interactive;
			}
			set
			{
				_interactive = value;
			}
		}

		protected virtual void UpdateView()
		{
			if (changed != null)
                changed();
		}

		/// <summary>
		/// Looked up on each access; the result is null when no Selectable is attached.
		/// </summary>
		protected Selectable selectable
		{
			get { return GetComponent<Selectable>(); }
		}

		public event UnityAction changed;
		public event UnityAction removed;

		/// <summary>
		/// Returns false after requesting selection.
		/// </summary>
		public virtual bool OnClick()
		{
			SelectionManager.RequestSelection(selectable);
			return false;
		}

		public void RequestRemove()
        {
			viewModel.RequestRemove();
        }

		/// <summary>
		/// OnRemove is an entry point for clean-up. All derived versions of this method must call its base
		/// first to ensure complete removal of all sub-objects views.
		/// </summary>
		public virtual void OnRemove()
		{
			if (viewModel != null)
			{
				viewModel.removed -= OnRemove;
				viewModel.changed -= UpdateView;
			}
			if (removed != null)
                removed();
		}

		/// <summary>
		/// OnDestroy is an entry point for clean-up. All derived versions of this method must call its base
		/// first to ensure complete removal of all sub-objects views.
		/// OnDestroy is called when the game object is destroyed in edit mode as well as playmode.
		/// </summary>
		protected virtual void OnDestroy()
		{
			if (viewModel != null)
			{
				viewModel.removed -= OnRemove;
				viewModel.changed -= UpdateView;
			}
		}
	}
}
