using UnityEngine;

namespace Zenderia
{
	/// <summary>
	/// Holds string constants; each one's value equals its own name.
	/// </summary>
	public class Tag
	{
		public const string OriginalRenderer = "OriginalRenderer";
		public const string StaticStructure = "StaticStructure";
	}
}
