using UnityEngine;
using UnityEngine.Events;
using Zenderia.Planner;

namespace Zenderia
{
	/// <summary>
	/// Width and depth lines (a DimensionsMeasurement) beside the object's footprint, shown while
	/// measurement is enabled. It follows the object as it moves, turns or changes size.
	/// </summary>
	public class ObjectViewMeasurement : MonoBehaviour, IDimensionsMeasurementUser
	{
		public event UnityAction dimensionsUpdated;
		public event UnityAction removed;

		ObjectView objectView;
		DimensionsMeasurement dimensionsMeasurement;

		public bool measurementEnabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public float rotation { get; private set; }

		public Vector3 dimensions { get; private set; }

		public Vector3 position { get; private set; }

		void Awake()
		{
			objectView = GetComponent<ObjectView>();
			dimensionsMeasurement = DimensionsMeasurement.CreateDimensionsMeasurement(MainController.guiCanvasConstant.transform);
			// Goes with the object; its lines live on the GUI canvas and go with it.
			dimensionsMeasurement.transform.SetParent(transform, false);
		}

		void OnEnable()
		{
			TakeTransform();
			dimensionsMeasurement.SetUser(this);
		}

		void OnDisable()
		{
			// Also runs while the object is destroyed, when the measurement may be gone already.
			if (dimensionsMeasurement != null)
			{
				dimensionsMeasurement.UnsetUser();
			}
		}

		void LateUpdate()
		{
			if (TakeTransform() && dimensionsUpdated != null)
			{
				dimensionsUpdated();
			}
		}

		/// <summary>
		/// Takes the object's current world position, turn and size; true if any of them changed.
		/// </summary>
		bool TakeTransform()
		{
			Vector3 newPosition = transform.position, newDimensions = objectView.viewModel.dimensions;
			float newRotation = transform.eulerAngles.y;
			bool changed = newPosition != position || newDimensions != dimensions || newRotation != rotation;
			position = newPosition;
			dimensions = newDimensions;
			rotation = newRotation;
			return changed;
		}

		void OnDestroy()
		{
			if (removed != null)
			{
				removed();
			}
		}
	}
}
