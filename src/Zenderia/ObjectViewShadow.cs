using UnityEngine;

namespace Zenderia
{
	/// <summary>
	/// The soft shadow under an object view: an AdvancedShadow plane rendered from the object and
	/// sized to its footprint, kept on the floor below the object. Shown while the component is
	/// enabled and the object visible.
	/// </summary>
	public class ObjectViewShadow : MonoBehaviour
	{
		ObjectView objectView;
		AdvancedShadow shadow;

		/// <summary>
		/// Creates the shadow plane on the first call and renders it again for a new size later.
		/// </summary>
		public void Init(Vector2 size)
		{
			if (shadow == null)
			{
				objectView = GetComponent<ObjectView>();
				shadow = AdvancedShadow.CreateShadow(transform, size);
				objectView.visibilityChanged += SetShadowVisible;
				SetShadowVisible(objectView.visible);
			}
			else
			{
				shadow.UpdateShadow(size);
			}
			UpdateHeight(transform.localPosition.y);
		}

		/// <summary>
		/// height is the object's height above the floor; the plane stays on the floor.
		/// </summary>
		public void UpdateHeight(float height)
		{
			shadow.UpdateHeight(-height);
		}

		public void UpdateSize(Vector2 size)
		{
			shadow.UpdateSize(size);
		}

		/// <summary>
		/// Renders the shadow again, e.g. after the object's geometry changed.
		/// </summary>
		public void UpdateShadowPlane()
		{
			Init(MeshUtils.V3toV2(objectView.viewModel.dimensions));
		}

		public void RemoveShadowPlane()
		{
			objectView.visibilityChanged -= SetShadowVisible;
			Destroy(shadow.gameObject);
			Destroy(this);
		}

		void SetShadowVisible(bool visible)
		{
			if (shadow != null)
			{
				shadow.gameObject.SetActive(visible && enabled);
			}
		}

		void OnEnable()
		{
			if (objectView != null)
			{
				SetShadowVisible(objectView.visible);
			}
		}

		void OnDisable()
		{
			SetShadowVisible(false);
		}
	}
}
