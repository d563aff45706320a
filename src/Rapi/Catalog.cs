/*
 * Serializable catalog holding item ids with an unserialized slot for resolved items, plus a date
 * format constant and a forgiving DetailType parser.
 */
using System;
using UnityEngine;


namespace Rapi
{
	[Serializable]
	public class Catalog
	{
		public string id;
		public string[] items;

		[NonSerialized] public CatalogItem[] itemObjects;
	}

	public class Global
	{
		public const string DEFAULT_DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffK";
	}

	public static class DetailTypeHelper
	{
		public static DetailType ParseDetailType(string type)
		{
			DetailType result;
			try
			{
				// Case-insensitive; unknown names and null input both raise ArgumentException
				// types and map to None.
				result = (DetailType)Enum.Parse(typeof(DetailType), type, true);
			}
			catch (ArgumentException e)
			{
				result = DetailType.None;
			}

			return result;
		}
	}
}
