/*
 * Draws a black three-segment line in the object's local space, from start out to start +
 * distance, across to end + distance and back to end, so the middle segment sits just off the
 * surface. The shared static material has culling, depth writes and depth testing off, so the line
 * draws over geometry.
 */
using UnityEngine;

public class Gline : GlRenderer
{
	public Vector3 start, end;
	public Vector3 distance = new Vector3(0, 0, -0.02f);

	static Material material;

	public Vector3 globalStart { get { return transform.TransformPoint(start + distance); } }
	public Vector3 globalEnd { get { return transform.TransformPoint(end + distance); } }
	public Vector3 center { get { return transform.TransformPoint((start + end) / 2); } }

	protected override void OnEnable()
	{
		// The shared material is built once, and only when a main camera exists to render it.
		if (MainCamera.exists && !material)
		{
			Shader shader = Shader.Find("Hidden/Internal-Colored");
			material = new Material(shader);
			// Kept out of the hierarchy and out of scene saves and unloads.
			material.hideFlags = HideFlags.HideAndDontSave;
			material.SetInt("_Cull", 0); // Turn backface culling off
			material.SetInt("_ZWrite", 0);
			material.SetInt("_ZTest", (int)UnityEngine.Rendering.CompareFunction.Always);
		}

		base.OnEnable();
	}

	public override void Render()
	{
		var gStart = transform.TransformPoint(start + distance);
		var gEnd = transform.TransformPoint(end + distance);
		material.SetPass(0);
		GL.Begin(GL.LINES);
		GL.Color(Color.black);
		GL.Vertex(transform.TransformPoint(start)); GL.Vertex(gStart);
		GL.Vertex(gStart); GL.Vertex(gEnd);
		GL.Vertex(gEnd); GL.Vertex(transform.TransformPoint(end));
		GL.End();
	}
}
