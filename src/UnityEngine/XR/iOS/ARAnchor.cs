namespace UnityEngine.XR.iOS
{
	/// <summary>
	/// As a value type, each copy holds its own transform, so changing a copy's transform leaves
	/// the original unchanged. Copies still share the same identifier string.
	/// </summary>
	public struct ARAnchor
	{
		/** The identifier is an opaque string uniquely identify this specific anchor.
		 *  It can be used to respond to changes from a detected anchor. See
		 *  `UnityARSessionNativeInterface.ARAnchorUpdatedEvent`,
		 *  `UnityARSessionNativeInterface.ARAnchorAddedEvent`,
		 *  `UnityARSessionNativeInterface.ARAnchorRemovedEvent`.
		 */
		public string identifier;
		
		// Marshalling a 4x4 matrix between different language normally requires some work. Since this
		// is in the perf critical path we are trying to be as close to the messages transmited from
		// the native layer. Which will end up essentially 16 floats in a row.

		/** The transformation matrix to apply to the anchor's reference point to obtain the current
		 * Points have the same mapping that a planes would. Refer to the `UnityARPlaneAnchorGameObject`
		 * fields for more information about how these fields can be used as meshes.
		 */
		public Matrix4x4 transform;
	}
}
