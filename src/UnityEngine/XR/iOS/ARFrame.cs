/*
 * Frame data in sequential layout, so the fields stay in their declared order; lightEstimate has
 * no modifier and is therefore private.
 */
using System;
using System.Runtime.InteropServices;

namespace UnityEngine.XR.iOS
{
	[StructLayout(LayoutKind.Sequential)]
	public struct ARFrame
	{
		public double timestamp;
		public IntPtr capturedImage;
		public ARCamera camera;
		ARLightEstimate lightEstimate;
	}
}
