using UnityEngine;

namespace Zenderia
{
	/// <summary>
	/// Shows the loading box (a RiggedPreloader) in the object's size and colour while its content
	/// loads. It is shown while the component is enabled and the object visible.
	/// </summary>
	public class ObjectViewPreloader : MonoBehaviour
	{
		ObjectView objectView;
		PreloaderBase preloader;
		bool shadowVisible;

		public void Init(bool shadowVisible)
		{
			this.shadowVisible = shadowVisible;
			objectView = GetComponent<ObjectView>();
			IObjectViewModel viewModel = objectView.viewModel;
			preloader = RiggedPreloader.PlacePreloader(objectView.contentRoot, viewModel.dimensions, !objectView.visible, shadowVisible);
			if (viewModel.color.HasValue)
			{
				preloader.SetColor(viewModel.color.Value);
			}
			objectView.visibilityChanged += SetPreloaderVisible;
		}

		/// <summary>
		/// Ends the preloader with its finishing animation; it then destroys itself, or is only hidden
		/// when destroy is false.
		/// </summary>
		public void RemovePreloader(bool instant, bool destroy)
		{
			objectView.visibilityChanged -= SetPreloaderVisible;
			PreloaderBase finished = preloader;
			preloader = null;
			finished.FinalizePreloader(instant, destroy, destroy ? null : (UnityEngine.Events.UnityAction)(() => finished.SetVisibility(false, false)));
			if (destroy)
			{
				Destroy(this);
			}
		}

		void SetPreloaderVisible(bool visible)
		{
			if (preloader != null)
			{
				preloader.SetVisibility(visible && enabled, visible && enabled && shadowVisible);
			}
		}

		void OnEnable()
		{
			if (objectView != null)
			{
				SetPreloaderVisible(objectView.visible);
			}
		}

		void OnDisable()
		{
			SetPreloaderVisible(false);
		}
	}
}
