using UnityEngine;

namespace Zenderia
{
	/// <summary>
	/// Box shown in place of content that failed to load: the rigged box of the loading preloader
	/// (BoxScaler), from the prefab Prefabs/MissingObject.
	/// </summary>
	public class MissingObject : BoxScaler
	{
		/// <summary>
		/// Places the box under parent over a footprint of size (width, depth), at the default object
		/// height.
		/// </summary>
		public static MissingObject CreateMissingObject(Vector3 position, Quaternion rotation, Vector2 size, Transform parent)
		{
			var missingObject = Instantiate(Resources.Load<MissingObject>("Prefabs/MissingObject"), parent);
			missingObject.transform.localPosition = position;
			missingObject.transform.localRotation = rotation;
			missingObject.SetDimensions(new Vector3(size.x, Constants.defaultDimensions.y, size.y));
			return missingObject;
		}
	}
}
