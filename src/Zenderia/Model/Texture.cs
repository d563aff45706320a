/*
 * Describes a texture image by URL, pixel size and physical size in millimetres, together with how
 * its channels are mapped. The mapping type comes either from the constructor or from the mapping
 * string. That string is parsed case-insensitively on the first read and then cleared.
 */
using System;

using UnityEngine;

namespace Zenderia.Model
{
	[Serializable]
	public class Texture
	{
		public string url;
		public string mapping;
		public bool tileable;
		private MappingType _mappingType;

		public enum MappingType { Undefined, RGB, RGBA, XYZ, MnnS, sssS, nHn, nOn, eee, dRGB, dXYZ };

		public float width;
		public float height;
		public float mmWidth;
		public float mmHeight;

		public Texture( string url, float width = 0f, float height = 0f, float mmWidth = 0f, float mmHeight = 0f, MappingType mapping = MappingType.RGB, bool tileable = true ) {
			this.url = url;
			this.width = width;
			this.height = height;
			this.mmWidth = mmWidth;
			this.mmHeight = mmHeight;
			this.mappingType = mapping;
			this.tileable = tileable;
		}

		public MappingType mappingType {
			get {
				// Undefined means not yet resolved: a non-empty mapping string is parsed and
				// cached, and an unknown name makes Enum.Parse throw. Otherwise RGB is returned
				// without being cached, so a string set later can still be picked up.
				if (_mappingType == MappingType.Undefined) {
					if (!string.IsNullOrEmpty(mapping)) {
						_mappingType = (MappingType) Enum.Parse( typeof(MappingType), mapping, true );
						mapping = null;	// prevent serialization
					} else {
						return MappingType.RGB;
					}
				}
				return _mappingType;
			}
			set {
				_mappingType = value;
			}
		}

		public Vector2 pixelSize { get {
			return new Vector2(width, height);
		}}

		public Vector2 imageSize { get {
				// needs to have meter unit, mm to m
				return new Vector2(mmWidth * 0.001f, mmHeight * 0.001f);
			}
		}

		public Vector2 textureScale {get {
				// The scale is the reciprocal of the size in millimetres: 500 by 250 mm gives
				// 0.002 by 0.004. If either size is zero or negative, the scale is 1 by 1.
				return mmWidth > 0f && mmHeight > 0f ? new Vector2(1.0f / mmWidth, 1.0f / mmHeight) : Vector2.one;
			}
		}
	}
}
