using Rapi;
using UnityEngine;

namespace Zenderia
{
	/// <summary>
	/// The top-view symbol of a door or window: a WallSectionView2d drawn at the top of its wall and
	/// specialised by the catalog item's detail type. Shown while the component is enabled and the
	/// object visible.
	/// </summary>
	public class ObjectView2dWallSection : MonoBehaviour, ICatalogItemRequester
	{
		ObjectView objectView;
		WallSectionView2d wallSectionView;

		public void Init(bool visible, bool interactive)
		{
			objectView = GetComponent<ObjectView>();
			wallSectionView = WallSectionView2d.CreateWallSectionView2d(objectView.viewModel, objectView.contentRoot, visible, interactive);
			wallSectionView.Init(objectView.viewModel, objectView.contentRoot, GetView2dHeight(), visible, interactive);
			objectView.visibilityChanged += SetSymbolVisible;
			SetSymbolVisible(objectView.visible);
		}

		/// <summary>
		/// Asks for the catalog item once the object view is set up, as an answer may come at once.
		/// </summary>
		void Start()
		{
			Rapi.Interface.RequestCatalogItem(this, objectView.viewModel.id);
		}

		public void OnCatalogItemLoaded(CatalogItem catalogItem)
		{
			wallSectionView.Load(catalogItem);
		}

		public void OnCatalogItemLoadError()
		{
			objectView.OnLoadingError();
		}

		public float GetView2dHeight()
		{
			return objectView.GetTopOfWallPosition();
		}

		void SetSymbolVisible(bool visible)
		{
			if (wallSectionView != null)
			{
				wallSectionView.gameObject.SetActive(visible && enabled);
			}
		}

		void OnEnable()
		{
			if (objectView != null)
			{
				SetSymbolVisible(objectView.visible);
			}
		}

		void OnDisable()
		{
			SetSymbolVisible(false);
		}

		void OnDestroy()
		{
			if (wallSectionView != null)
			{
				wallSectionView.OnRemove();
			}
		}
	}
}
