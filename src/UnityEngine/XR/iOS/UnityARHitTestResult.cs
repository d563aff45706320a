/*
 * Same fields as ARHitTestResult, except that the anchor is a raw IntPtr rather than an identifier
 * string.
 */
using System;

namespace UnityEngine.XR.iOS
{
	public struct UnityARHitTestResult
	{
		public ARHitTestResultType type;
		public double distance;
		public Matrix4x4 localTransform;
		public Matrix4x4 worldTransform;
		public System.IntPtr anchor;
		public bool isValid;
	}
}
