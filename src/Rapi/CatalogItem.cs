/*
 * Serializable catalog item record with computed views: enum types parsed on first read and
 * cached, a dimension vector and texture scale, and static helpers that build and split
 * "catalog:object" combined ids.
 */
using System;
using UnityEngine;


namespace Rapi
{
	[Serializable]
	public class CatalogItem
	{
		public float height;
		public float width;
		public float depth;
		public string type;
		public string threeDimensionalAssetIOS;
		/// <summary>
		/// Alias for the asset field the item deserializes into.
		/// </summary>
		public string assetUrl {
			get { return threeDimensionalAssetIOS; }
			set {threeDimensionalAssetIOS = value; }
		}
		public string id;
		public bool scaleable;
		public int basecolor;
		public Color baseColorColor {
			get { return basecolor.FromCombinedInt(); }
		}
		public string configuration;
		public bool flipable;
		public string detailType;
		public string topImage;
		public int layer;

		private ObjectType? _objectTypeEnum;
		public ObjectType objectTypeEnum
		{
			get
			{
				// Parsed once and cached, as is detailTypeEnum below; changing the string
				// afterwards does not update the cached value.
				if (!_objectTypeEnum.HasValue)
				{
					_objectTypeEnum = ObjectTypeHelper.ParseObjectType(type);
				}

				return _objectTypeEnum.Value;
			}
		}

		private DetailType? _detailTypeEnum;
		public DetailType detailTypeEnum
		{
			get
			{
				if (!_detailTypeEnum.HasValue)
				{
					_detailTypeEnum = DetailTypeHelper.ParseDetailType(detailType);
				}

				return _detailTypeEnum.Value;
			}
		}

		/// <summary>
		/// Ordered width, depth, height.
		/// </summary>
		public Vector3 dimensions => new Vector3(width, depth, height);

		/// <summary>
		/// Tiles per 1000 units, so a width of 500 gives 2.
		/// </summary>
		public Vector2 textureScale => new Vector2(1000.0f / width, 1000.0f / depth);

		public static string GetCombinedCatalogItemId(string catalogId, string objectId)
		{
			// Leaves an already prefixed id alone: ("a", "a:b") stays "a:b", while ("a", "b")
			// becomes "a:b".
			if (objectId.IndexOf(catalogId + ":", StringComparison.Ordinal) == 0)
			{
				return objectId;
			}
			else
			{
				return string.Format("{0}:{1}", catalogId, objectId);
			}
		}

		public static void SplitCombinedCatalogItemId(string combinedId, out string catalogName, out string objectId)
		{
			// Splits at the first colon only, so "a:b:c" gives catalog "a" and object "b:c"; with
			// no colon the fixed default catalog name is used.
			var parts = combinedId.Split(new [] { ':' }, 2, StringSplitOptions.None);
			if (parts.Length > 1)
			{
				catalogName = parts[0];
				objectId = parts[1];
			}
			else
			{
				catalogName = "zenderia_white";
				objectId = parts[0];
			}
		}

		public static string GetObjectIdFromCombinedId(string combinedId)
		{
			if (string.IsNullOrEmpty(combinedId))
			{
				return null;
			}

			var parts = combinedId.Split(new [] { ':' }, 2, StringSplitOptions.None);
			// The object part, or the whole string when it holds no colon.
			return parts[parts.Length > 1 ? 1 : 0];
		}

		public bool ValidateStatic()
		{
			if (string.IsNullOrEmpty(assetUrl))
			{
				Debug.LogError("CatalogItem: invalid assetUrl");
				return false;
			}

			return true;
		}

		public Zenderia.ItemParameter GetItemParameter()
		{
			var dims = dimensions;
			// Dimensions pass through the DimensionModelToView extension before the parameter is
			// built.
			dims.DimensionModelToView();

			return new Zenderia.ItemParameter(id, dims);
		}
	}
}
