using Rapi;
using UnityEngine;
using UnityEngine.Events;

namespace Zenderia
{
	/// <summary>
	/// The top-view symbol of an object: the top image of its catalog item, laid flat on top of the
	/// object and stretched over its footprint. Shown while the component is enabled and the object
	/// visible; a failed load is reported to the object view.
	/// </summary>
	public class ObjectView2d : MonoBehaviour, ICatalogItemRequester
	{
		public event UnityAction loadingDone;

		ObjectView objectView;
		SpriteRenderer symbol;
		// The sprite's size in units at ImageAsset's 1000 pixels per unit.
		Vector2 symbolSize;

		public void Init()
		{
			objectView = GetComponent<ObjectView>();
			objectView.changed += UpdateSymbol;
			objectView.visibilityChanged += SetSymbolVisible;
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
			var asset = new ImageAsset();
			asset.onImageLoaded += OnImageLoaded;
			asset.Load(catalogItem.topImage);
		}

		public void OnCatalogItemLoadError()
		{
			objectView.OnLoadingError();
		}

		void OnImageLoaded(ImageAsset asset, bool success)
		{
			asset.onImageLoaded -= OnImageLoaded;
			// The object may have switched to its 3D view, which removes this component, meanwhile.
			if (this == null)
			{
				return;
			}
			if (!success)
			{
				objectView.OnLoadingError();
				return;
			}
			var symbolObject = new GameObject("view2d");
			symbolObject.layer = gameObject.layer;
			symbolObject.transform.SetParent(objectView.contentRoot, false);
			symbol = symbolObject.AddComponent<SpriteRenderer>();
			symbol.sprite = asset.loadedSprite;
			symbolSize = asset.dimensions * 0.001f;
			UpdateSymbol();
			SetSymbolVisible(objectView.visible);
			if (loadingDone != null)
			{
				loadingDone();
			}
		}

		public float GetView2dHeight()
		{
			return objectView.viewModel.dimensions.y;
		}

		void UpdateSymbol()
		{
			if (symbol == null)
			{
				return;
			}
			IObjectViewModel viewModel = objectView.viewModel;
			Vector3 size = viewModel.dimensions;
			symbol.transform.localPosition = new Vector3(0, GetView2dHeight(), 0);
			symbol.transform.localEulerAngles = new Vector3(90, 0, 0);
			symbol.transform.localScale = new Vector3(size.x / symbolSize.x * (viewModel.flipX ? -1 : 1), size.z / symbolSize.y * (viewModel.flipY ? -1 : 1), 1);
		}

		void SetSymbolVisible(bool visible)
		{
			if (symbol != null)
			{
				symbol.enabled = visible && enabled;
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
			if (objectView != null)
			{
				objectView.changed -= UpdateSymbol;
				objectView.visibilityChanged -= SetSymbolVisible;
			}
			if (symbol != null)
			{
				Destroy(symbol.gameObject);
			}
		}
	}
}
