/*
 * Declares a fixed editor message id, built as a new Guid on each access, and a MonoBehaviour that
 * holds hit-test settings.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;
using AOT;

namespace UnityEngine.XR.iOS
{
	public static class SubMessageIds
	{
		public static Guid editorInitARKit {get { return new Guid("2e5d7c45-daef-474d-bf55-1f02f0a10b69"); }}

	}

	public class EditorHitTest : MonoBehaviour
	{
		public Transform m_HitTransform;
		public LayerMask collisionLayerMask;
		public float maxRayDistance = 30;
	}
}
