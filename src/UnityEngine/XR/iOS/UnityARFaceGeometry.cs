using System;
using System.Runtime.InteropServices;

namespace UnityEngine.XR.iOS
{
    /** Data type describing the 3D geometry of a detected face. */
    [StructLayout (LayoutKind.Sequential)]
	public struct UnityARFaceGeometry
	{
		/// <summary>
		/// Sequential layout keeps declaration order; each count field sits directly before the
		/// pointer it is named for.
		/// </summary>
		public int vertexCount;
		public IntPtr vertices;
		public int textureCoordinateCount;
		public IntPtr textureCoordinates;
		public int triangleCount;
		public IntPtr triangleIndices;
	}
}
