/*
 * Draws up to four distance lines. Each starts at the middle of one side of the user's rotated
 * footprint and runs straight outward for the distance the user reports for that side. SetUser
 * hooks the user's distancesUpdated and removed events and redraws at once. Each update then
 * decides which sides are shown and where their lines go. Enabling or disabling the component
 * shows or hides the lines, and planner unit changes are forwarded to every line.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Zenderia.Planner;



public class DistanceMeasurement : MonoBehaviour {

    private IDistanceMeasurementUser user;

    public const float DistanceMeasurementMinDistance = 0.001f;

    /// <summary>
    /// These indices also pick the components of the user's distances vector: Front is x, Back is
    /// y, Left is z and Right is w.
    /// </summary>
    const int LinesQuantity = 4;
    const int Front = 0;
    const int Back = 1;
    const int Left = 2;
    const int Right = 3;

    Measurement[] measurements = new Measurement[LinesQuantity];

    bool[] valid = new bool[LinesQuantity];

    //on Enable for plan, object created before
    void OnEnable()
    {
        // Init fills all four slots together, so the first one tells whether the lines exist yet;
        // AddComponent calls OnEnable before Init runs.
        if (measurements[0] != null)
        {
            SetVisible(true);
        }
    }

    void OnDisable()
    {
        if (gameObject != null)
        {
            SetVisible(false);
        }
    }

    void OnDestroy()
    {
        PlannerInterface.unitChanged -= OnUnitChanged;
        UnsetUser();

        for (int i = 0; i < LinesQuantity; i++)
        {
            if (measurements[i] != null && measurements[i].gameObject != null)
            {
                // The lines are parented to the transform passed to Init, not to this object, so
                // they are not destroyed with it.
                Destroy(measurements[i].gameObject);
            }
        }
    }


    //visible or not
    void SetVisible(bool visible)
    {
        for (int  i = 0; i < LinesQuantity; i++) {
            if (measurements[i] != null)
            {
                measurements[i].ShowMeasurementsChanged(visible && valid[i]);
            }
        }
    }

    /*
     * event handling
     */
    public static DistanceMeasurement CreateDistanceMeasurement(Transform parent)
    {
        GameObject distanceMeasureObject = new GameObject();
        var distanceMeasurement = distanceMeasureObject.AddComponent<DistanceMeasurement>();
        distanceMeasurement.Init (parent);
        return distanceMeasurement;
    }

    public void Init(Transform parent)
    {
        Measurement measurementPrefab = Resources.Load<Measurement>(Measurement.MEASUREMENT_PREFAB_PATH);
        for (int i = 0; i < LinesQuantity; i++)
        {
            var measurement = Instantiate<Measurement>(measurementPrefab);

            measurement.transform.SetParent(parent, false);
            measurement.customOffset = 5;
            measurement.showSideLines = false;
            measurement.ShowMeasurementsChanged(false);
            measurement.Init();
            measurements[i] = measurement;
        }

        // The event is static, so OnDestroy removes this handler and a destroyed component is no
        // longer called.
        PlannerInterface.unitChanged += OnUnitChanged;
    }

    public void SetUser(IDistanceMeasurementUser newUser)
    {
        if (user != null)
        {
            UnregisterUserEvents();
        }
        user = newUser;

        RegisterUserEvents();
        enabled = true;
        // Draws the lines right away from the user's current values instead of waiting for its
        // next event.
        OnDistancesUpdated();
    }

    public void UnsetUser()
    {
        if (user != null)
        {
            UnregisterUserEvents();
            user = null;
            enabled = false;
        }
    }

    private void RegisterUserEvents()
    {
        user.distancesUpdated += OnDistancesUpdated;
        user.removed += OnUserRemoved;
    }

    private void UnregisterUserEvents()
    {
        user.distancesUpdated -= OnDistancesUpdated;
        user.removed -= OnUserRemoved;
    }

    private void OnUnitChanged()
    {
        for (int i = 0; i < LinesQuantity; i++)
        {
            measurements[i].UnitChanged();
        }
    }
    private void OnUserRemoved()
    {
        UnsetUser();
    }

    private void OnDistancesUpdated()
    {
        float visualRotation = user.rotation;
        Vector3 visualSize = user.dimensions;
        Vector3 visualPosition = user.position;
        Vector4 distances = user.distances;

        Quaternion visualRotationQuaternion = Quaternion.Euler(0, visualRotation, 0);
        var halfVisualSize = visualSize * 0.5f;
        // These vectors run from the center to the middle of the negative z face and of the
        // positive x face; negating them gives the opposite faces.
        var horizontalMeasurementStart = visualRotationQuaternion * new Vector3(0, 0, - halfVisualSize.z);
        var startToRight = visualRotationQuaternion * new Vector3(halfVisualSize.x, 0, 0);
        for (int i = 0; i < LinesQuantity; i++)
        {
            // A side whose distance is below the minimum, including zero or negative values, is
            // hidden and not repositioned.
            valid[i] = distances[i] >= DistanceMeasurementMinDistance;
            measurements[i].ShowMeasurementsChanged(valid[i]);
        }

        if (valid[Front])
        {
            OnDistanceUpdatedForIndex(Front, distances[Front], visualPosition, horizontalMeasurementStart);
        }
        if (valid[Back])
        {
            OnDistanceUpdatedForIndex(Back, distances[Back], visualPosition, -horizontalMeasurementStart);
        }
        if (valid[Left])
        {
            OnDistanceUpdatedForIndex(Left, distances[Left], visualPosition, -startToRight);
        }
        if (valid[Right])
        {
            OnDistanceUpdatedForIndex(Right, distances[Right], visualPosition, startToRight);
        }
    }

    private void OnDistanceUpdatedForIndex(int index, float distance, Vector3 position, Vector3 direction)
    {
        var measurement = measurements[index];
        measurement.startPoint = position + direction;
        // Example: position at the origin, rotation 0, size (2, h, 4) and front distance 3 give
        // direction (0, 0, -2), so the line runs from (0, 0, -2) to (0, 0, -5). A zero-size side
        // gives a zero direction, whose normalized value is zero, so that line collapses to its
        // start point.
        measurement.endPoint = measurement.startPoint + direction.normalized * distance;
        measurement.UpdateMeasurements();
    }
}
