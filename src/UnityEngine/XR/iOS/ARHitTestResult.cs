/*
 * Hit test result in sequential layout. The surface kinds are single bits, so one value can name
 * several kinds at once.
 */
using System;
using System.Runtime.InteropServices;

namespace UnityEngine.XR.iOS
{
	[StructLayout(LayoutKind.Sequential)]
	public struct ARHitTestResult
	{
		public ARHitTestResultType type;
		public double distance;
		public Matrix4x4 localTransform;
		public Matrix4x4 worldTransform;
		public string anchorIdentifier;
		public bool isValid;
	}

	/// <summary>
	/// Each member is its own bit, so FeaturePoint | HorizontalPlane gives 1 | 2 = 3 and can be
	/// tested with HasFlag.
	/// </summary>
	[Flags]
	public enum ARHitTestResultType : long
	{
		ARHitTestResultTypeFeaturePoint = 1L << 0,
		ARHitTestResultTypeHorizontalPlane = 1L << 1,
		ARHitTestResultTypeVerticalPlane = 1L << 2,
		ARHitTestResultTypeExistingPlane = 1L << 3,
		ARHitTestResultTypeExistingPlaneUsingExtent = 1L << 4
	}
}
