using UnityEngine;
using UnityEngine.Events;

namespace Zenderia.Planner
{
    /// <summary>
    /// An object whose distances to the walls are shown: front, back, left and right in x, y, z, w.
    /// </summary>
    public interface IDistanceMeasurementUser
    {
        event UnityAction distancesUpdated;
        event UnityAction removed;
        float rotation { get; }
        Vector3 dimensions { get; }
        Vector3 position { get; }
        Vector4 distances { get; }
    }

    /// <summary>
    /// An object whose width and depth are shown beside its footprint.
    /// </summary>
    public interface IDimensionsMeasurementUser
    {
        event UnityAction dimensionsUpdated;
        event UnityAction removed;
        float rotation { get; }
        Vector3 dimensions { get; }
        Vector3 position { get; }
    }

    /// <summary>
    /// The two end points of a draft measurement line.
    /// </summary>
    public interface IDraftMeasurementUser
    {
        event UnityAction changed;
        event UnityAction removed;
        Vector3 point1 { get; }
        Vector3 point2 { get; }
    }
}
