/*
 * Serializable RGB color with no alpha that converts implicitly to and from Unity's Color;
 * converting to Color gives alpha 1 and converting back drops alpha.
 */
using System;
using UnityEngine;

[Serializable]
public struct ColorRGB {
	public float r, g, b;

	public static implicit operator UnityEngine.Color (ColorRGB c) {
		return new UnityEngine.Color(c.r, c.g, c.b);
	}

	public static implicit operator ColorRGB (Color c) {
		return new ColorRGB(c.r, c.g, c.b);
	}

	public ColorRGB(float r, float g, float b) {
		this.r = r;
		this.g = g;
		this.b = b;
	}
}
