/*
 * ScriptableObject holding planner defaults: Unit.MM, with measurements and area shown.
 */
using UnityEngine;

namespace Zenderia.Planner
{
	public class PlannerSettings : ScriptableObject
	{
		public Unit unit = Unit.MM;
		public bool showMeasurements = true;
		public bool showArea = true;
	}
}
