/*
 * Light data kinds, and an estimate in sequential layout that holds only an ambient intensity.
 */
using System.Runtime.InteropServices;

namespace UnityEngine.XR.iOS
{
	public enum LightDataType
	{
		LightEstimate,
		DirectionalLightEstimate
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct ARLightEstimate
	{
		public float ambientIntensity;
	}
}
