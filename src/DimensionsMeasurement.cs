/*
 * Draws two dimension lines along the footprint edges of the object supplied as the user: one for
 * its x size and one for its z size, both turned by the user's rotation about the vertical axis.
 * CreateDimensionsMeasurement builds the component and its two Measurement lines. SetUser hooks
 * the user's events and redraws at once, and each dimensionsUpdated event recomputes the
 * endpoints. Enabling or disabling the component shows or hides the lines, and planner unit
 * changes are passed on to both lines.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Zenderia.Planner;

public class DimensionsMeasurement : MonoBehaviour
{

    private IDimensionsMeasurementUser user;

    public const float DimensionsMeasurementMinDistance = 0.001f;
    /// <summary>
    /// Index 0 is the line for the x size and index 1 the line for the z size; Init fills both, and
    /// valid records whether each side is long enough to show.
    /// </summary>
    Measurement[] measurements = new Measurement[2];

    bool[] valid = new bool[2];

    //on Enable for plan, object created before
    void OnEnable()
    {
        // AddComponent runs OnEnable before Init has created the lines, so this check skips that
        // first call.
        if (measurements[0] != null && measurements[1] != null)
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



        for (int i = 0; i < measurements.Length; i++)
        { 
            if (measurements[i] != null && measurements[i].gameObject != null)
            {
                // The lines are parented to the transform given to Init, not to this object, so
                // they must be destroyed explicitly.
                Destroy(measurements[i].gameObject);
            }
        }
    }

    //visible or not
    void SetVisible(bool visible)
    {
        for (int i = 0; i < measurements.Length; i++) {
            if (measurements[i] != null)
            {
                // A side below the minimum stays hidden even when the component becomes visible.
                measurements[i].ShowMeasurementsChanged(visible && valid[i]);
            }
        }
    }
    /*
     * event handling
     */
    public static DimensionsMeasurement CreateDimensionsMeasurement(Transform parent)
    {
        GameObject dimensionsMeasureObject = new GameObject();
        var dimensionsMeasurement = dimensionsMeasureObject.AddComponent<DimensionsMeasurement>();
        dimensionsMeasurement.Init(parent);
        return dimensionsMeasurement;
    }

    void Init(Transform parent)
    {
        Measurement measurementPrefab = Resources.Load<Measurement>(Measurement.MEASUREMENT_PREFAB_PATH);
        for (int i = 0; i < 2; i++)
        {
            var measurement = Instantiate<Measurement>(measurementPrefab);

            measurement.transform.SetParent(parent, false);
            measurement.showSideLines = false;
            measurement.ShowMeasurementsChanged(false);
            measurement.Init();
            measurements[i] = measurement;
        }

        // The event is static, so OnDestroy must remove this handler or the destroyed component
        // would still be called.
        PlannerInterface.unitChanged += OnUnitChanged;
    }

    public void SetUser(IDimensionsMeasurementUser newUser)
    {
        if (user != null)
        {
            UnregisterUserEvents();
        }
        user = newUser;

        RegisterUserEvents();
        // If the component was disabled, enabling it runs OnEnable, which shows the lines; the
        // immediate update then places them without waiting for the user's next event.
        enabled = true;
        OnDimensionsUpdated();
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
        user.dimensionsUpdated += OnDimensionsUpdated;
        user.removed += OnUserRemoved;
    }

    private void UnregisterUserEvents()
    {
        user.dimensionsUpdated -= OnDimensionsUpdated;
        user.removed -= OnUserRemoved;
    }

    private void OnUnitChanged()
    {
        for (int i = 0; i < measurements.Length; i++)
        {
            measurements[i].UnitChanged();
        }
    }

    private void OnUserRemoved()
    {
        UnsetUser();
    }

    private void OnDimensionsUpdated()
    {
        float visualRotation = user.rotation;
        Vector3 visualSize = user.dimensions;
        Vector3 visualPosition = user.position;

        // A side shorter than DimensionsMeasurementMinDistance counts as absent, and its line is
        // hidden rather than drawn as a point.
        valid[0] = visualSize.x >= DimensionsMeasurementMinDistance;
        measurements[0].ShowMeasurementsChanged(valid[0]);
        valid[1] = visualSize.z >= DimensionsMeasurementMinDistance;
        measurements[1].ShowMeasurementsChanged(valid[1]);

        Quaternion visualRotationQuaternion = Quaternion.Euler(0, visualRotation, 0);
        var halfVisualSize = visualSize * 0.5f;
        var horizontalMeasurementStart = visualRotationQuaternion * new Vector3(0, 0, - halfVisualSize.z);

        var startToRight = visualRotationQuaternion * new Vector3(halfVisualSize.x, 0, 0);

        var rightMeasurementStart = horizontalMeasurementStart + startToRight;
        var bottomMeasurementStart = startToRight - horizontalMeasurementStart; //minus x is enough

        if (valid[0])
        {
            // With rotation 0, position at the origin and size (2, h, 4), this line runs from (1,
            // 0, -2) to (-1, 0, -2), along the edge on the negative z side.
            measurements[0].startPoint = visualPosition + rightMeasurementStart;
            measurements[0].endPoint = visualPosition - bottomMeasurementStart;
            measurements[0].UpdateMeasurements();
        }

        if (valid[1])
        {
            // For the same example this line runs from (1, 0, 2) to (1, 0, -2), along the positive
            // x edge, so the two lines meet at the (1, 0, -2) corner.
            measurements[1].startPoint = visualPosition + bottomMeasurementStart;
            measurements[1].endPoint = visualPosition + rightMeasurementStart;
            measurements[1].UpdateMeasurements();
        }



    }
}
