/*
 * Asset holding three library hash codes; libraryHashCode returns the plan variant.
 */
using UnityEngine;


namespace Zenderia
{
	public class Settings : ScriptableObject
	{
		public int libraryHashCode
		{
			get
			{
				return libraryHashCodePlan;
			}
		}

		public int libraryHashCodeInterface;

		public int libraryHashCodePlan;

		public int libraryHashCodeNoPlan;
	}
}
