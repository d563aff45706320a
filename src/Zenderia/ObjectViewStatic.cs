using DownLord;
using Rapi;
using UnityEngine;
using UnityEngine.Events;

namespace Zenderia
{
	/// <summary>
	/// The static part of an object view: loads the model of the object's catalog item from its asset
	/// bundle and keeps it scaled to the object's dimensions, flipped and coloured like the object.
	/// A failed load is reported to the object view.
	/// </summary>
	public class ObjectViewStatic : MonoBehaviour, ICatalogItemRequester, ILoadingListener<GameObject>
	{
		public event UnityAction loadingDone;

		ObjectView objectView;
		CatalogItem catalogItem;
		Transform model;

		public void Init()
		{
			objectView = GetComponent<ObjectView>();
			objectView.visibilityChanged += SetModelVisible;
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
			this.catalogItem = catalogItem;
			if (catalogItem.ValidateStatic())
			{
				new MainAssetLoader<GameObject>(catalogItem.assetUrl, this);
			}
			else
			{
				OnError();
			}
		}

		public void OnCatalogItemLoadError()
		{
			OnError();
		}

		public void OnProgressUpdate(float progress)
		{
		}

		public void OnDone(UnityEngine.Object result)
		{
			OnDone((GameObject)result);
		}

		public void OnDone(GameObject result)
		{
			model = Instantiate(result, objectView.contentRoot).transform;
			MeshUtils.MoveToLayerRecursively(model, gameObject.layer);
			UpdateTransformAndColor();
			SetModelVisible(objectView.visible);
			if (loadingDone != null)
			{
				loadingDone();
			}
		}

		public void OnError()
		{
			objectView.OnLoadingError();
		}

		public void OnLoaderDestroy()
		{
		}

		/// <summary>
		/// The model is built at its catalog dimensions; a scaled object scales it, a flip mirrors it
		/// across the object's x or z axis.
		/// </summary>
		public void UpdateTransformAndColor()
		{
			if (model == null)
			{
				return;
			}
			IObjectViewModel viewModel = objectView.viewModel;
			Vector3 size = viewModel.dimensions, catalogSize = catalogItem.dimensions;
			VectorExtension.DimensionModelToView(ref catalogSize);
			model.localScale = new Vector3(size.x / catalogSize.x * (viewModel.flipX ? -1 : 1), size.y / catalogSize.y, size.z / catalogSize.z * (viewModel.flipY ? -1 : 1));
			if (viewModel.color.HasValue)
			{
				foreach (Renderer r in model.GetComponentsInChildren<Renderer>())
				{
					r.material.color = viewModel.color.Value;
				}
			}
		}

		void SetModelVisible(bool visible)
		{
			if (model != null)
			{
				foreach (Renderer r in model.GetComponentsInChildren<Renderer>())
				{
					r.enabled = visible;
				}
			}
		}
	}
}
