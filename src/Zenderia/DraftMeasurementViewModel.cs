/*
 * Holds a draft measurement between two points with an editable label. Changed is raised on every
 * point or label write, and the label is turned into millimetres by the planner's unit parser.
 */
using Zenderia.Planner;
using UnityEngine;

namespace Zenderia
{
	public class DraftMeasurementViewModel : ViewModelBase, IDraftMeasurementUser
	{
		private Vector3 _point1 = Vector3.zero;
		public Vector3 point1
		{
			get
			{
				return _point1;
			}
			set
			{
				// Each setter calls Changed even when the new value equals the old one.
				_point1 = value;
				Changed();
			}
		}

		private Vector3 _point2 = Vector3.right;
		public Vector3 point2
		{
			get
			{
				return _point2;
			}
			set
			{
				_point2 = value;
				Changed();
			}
		}

		private string _label = "1000";
		public string label
		{
			get
			{
				return _label;
			}
			set
			{
				_label = value;
				Changed();
			}
		}

		public float distance
		{
			get
			{
				// In the ground plane: a dragged handle takes the pointer at the camera's height.
				return Vector2.Distance(point1.V3toV2(), point2.V3toV2());
			}
		}

		public float cleanedValue
		{
			get
			{
				float value;

				// Returns -1 as a sentinel when the label does not parse in the current planner
				// unit, for example a label of "abc".
				if (PlannerInterface.isParseableUnitString(label, MainController.plannerSettings.unit))
					value = PlannerInterface.parseMMValueFromUnitString(label, MainController.plannerSettings.unit);
				else
				    value = -1.0f;

				return value;
			}
		}
	}
}
