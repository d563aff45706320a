/*
 * Calls Render on each registered GlRenderer after this camera renders, in the order they were
 * added; one added twice renders twice.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GlCamera : MonoBehaviour
{
	private List<GlRenderer> glines = new List<GlRenderer>();

	public void OnPostRender()
	{
		for (int i = 0; i < glines.Count; i++)
		{
			glines[i].Render();
		}
	}

	public void Add(GlRenderer gline)
	{
		glines.Add(gline);
	}

	public void Remove(GlRenderer gline)
	{
		glines.Remove(gline);
	}
}
