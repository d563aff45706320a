/*
 * Serializable material parameters with defaults; the DefaultValue attributes match the field
 * initializers, and color combines the RGB base color and alpha into one Unity Color.
 */
using System;
using System.ComponentModel;

using UnityEngine;

namespace Zenderia.Model
{
	[Serializable]
	public class Shading
	{
		public static readonly ColorRGB DEFAULT_COLOR = new ColorRGB(0.9607843f, 0.9607843f, 0.9607843f);
		public const float roughnessDefault = 0.85f;

		public ColorRGB basecolor = DEFAULT_COLOR;
		[DefaultValue(0f)] public float metallic;
		[DefaultValue(0.85f)] public float roughness = roughnessDefault;
		[DefaultValue(0f)] public float specularity;
		[DefaultValue(1f)] public float alpha = 1f;
		[DefaultValue(0f)] public float alphaCutoff;

		public UnityEngine.Color color { get {
			return new UnityEngine.Color(basecolor.r, basecolor.g, basecolor.b, alpha);
		}}
	}
}
