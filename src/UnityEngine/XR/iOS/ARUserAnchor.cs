namespace UnityEngine.XR.iOS
{
	/// <summary>
	/// Has the same fields as ARAnchor but is a separate type, so the two are not interchangeable.
	/// </summary>
	public struct ARUserAnchor
	{
		/** The identifier is an opaque string uniquely identify this specific anchor.
		 *  It can be used to respond to changes from a detected anchor. 
		 */
		public string identifier;

		/** The transformation matrix to apply to the anchor's reference point to obtain the current
		 * The identity matrix will be returned if the reference point is not tracking.
		 */ 
		public Matrix4x4 transform;
	}
}
