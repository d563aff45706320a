/*
 * Options for an AR session: the world alignment, the plane detection bits, and the run option
 * bits.
 */
namespace UnityEngine.XR.iOS
{
	public enum UnityARAlignment
	{
		UnityARAlignmentGravity,
		UnityARAlignmentGravityAndHeading,
		UnityARAlignmentCamera
	}

	public enum UnityARPlaneDetection
	{
		None = 0,
		Horizontal = (1 << 0),
	}

	/// <summary>
	/// Each run option is a distinct bit, so combining reset and remove gives 1 | 2 = 3.
	/// </summary>
	public enum UnityARSessionRunOption
	{
		ARSessionRunOptionResetTracking           = (1 << 0),
		ARSessionRunOptionRemoveExistingAnchors   = (1 << 1)
	};
}
