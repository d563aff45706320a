using System;

namespace UnityEngine.XR.iOS
{
	/*! A 2D point. */
	public struct ARPoint {
		/*! Floating point x coordinate. */
		public double x;
		/*! Floating point y coordinate. */
		public double y;
	}

	/*! A 2D size. */
	public struct ARSize {
		/*! Floating point width. */
		public double width;
		/*! Floating point height. */
		public double height;
	}

	/*! A 2D rectangle. */
	public struct ARRect {
		/*! Origin of the rectangle. */
		public ARPoint origin;
		/*! Size of the rectangle. */
		public ARSize size;
	}

	/// <summary>
	/// A plain pair of IntPtr handles; copying the struct copies the handles, not the textures
	/// behind them.
	/// </summary>
	public struct ARTextureHandles {
		public IntPtr textureY;
		public IntPtr textureCbCr;
	}
}
