using UnityEngine;

namespace Zenderia
{
	/// <summary>
	/// The box an object view shows in the object's size when its content failed to load. A tap on
	/// it wobbles the box and logs which item is missing.
	/// </summary>
	public class ObjectViewMissingBox : MonoBehaviour
	{
		ObjectView objectView;
		MissingObject box;

		public void Init()
		{
			objectView = GetComponent<ObjectView>();
			Vector3 size = objectView.viewModel.dimensions;
			box = MissingObject.CreateMissingObject(Vector3.zero, Quaternion.identity, MeshUtils.V3toV2(size), objectView.contentRoot);
			box.SetDimensions(size);
			SetBoxVisible(objectView.visible);
			objectView.visibilityChanged += SetBoxVisible;
		}

		public void Remove()
		{
			objectView.visibilityChanged -= SetBoxVisible;
			Destroy(box.gameObject);
			Destroy(this);
		}

		public void OnClick()
		{
			box.Wobble();
			Debug.LogWarningFormat("Object {0} could not be loaded", objectView.viewModel.id);
		}

		void SetBoxVisible(bool visible)
		{
			box.SetVisibility(visible);
		}
	}
}
