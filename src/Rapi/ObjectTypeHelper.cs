/*
 * Maps between ObjectType values and their type strings: parsing is case-insensitive and falls
 * back to Default on any unknown or null name.
 */
using System;


namespace Rapi
{
	public static class ObjectTypeHelper
	{
		public const string OBJ_TYPE_NULL = "(Null)";
		public const string OBJ_TYPE_DOOR = "door";
		public const string OBJ_TYPE_WINDOW = "window";

		public static ObjectType ParseObjectType(string type)
		{
			ObjectType result;
			try
			{
				result = (ObjectType)Enum.Parse(typeof(ObjectType), type, true);
			}
			catch (ArgumentException e)
			{
				result = ObjectType.Default;
			}

			return result;
		}

		public static string ToXmlString(this ObjectType objectType)
		{
			// Door gives "door" and Window "window"; every other value gives "(Null)", which
			// parses back to Default.
			switch (objectType)
			{
				case ObjectType.Door: return OBJ_TYPE_DOOR;
				case ObjectType.Window: return OBJ_TYPE_WINDOW;
				default: case ObjectType.Default: return OBJ_TYPE_NULL;
			}
		}
	}
}
