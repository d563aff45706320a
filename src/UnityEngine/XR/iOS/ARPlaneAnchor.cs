namespace UnityEngine.XR.iOS
{
	public struct ARPlaneAnchor
	{
		/** Identifier for the plane anchor. Can be used to associate native frameworks */
		public string identifier;
		
		public Matrix4x4 transform;
		
		/** Whether the plane is horizontal or vertical. */
		public ARPlaneAnchorAlignment alignment;
		
		/** The center of the rectangle (in terms of what it extends from the transform) */
		public Vector3 center;
		
		/** Dimensions of the rectangle. */
		public Vector3 extent;
	}

    /** Horizontally parallel to gravity direction */
    public enum ARPlaneAnchorAlignment : long {
        /// <summary>
        /// This is the only member and is explicitly 0, so a default-constructed ARPlaneAnchor
        /// reports horizontal alignment.
        /// </summary>
        ARPlaneAnchorAlignmentHorizontal = 0,
    }
}
