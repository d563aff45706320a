/*
 * View side of a plan object: it links to its view model and bounds target, takes new dimensions,
 * and raises initialConstruction. It also reports loading errors and holds the editable,
 * interactive and measurement switches.
 */
using DownLord;

namespace Zenderia
{
    /**
     * view of an object
     */
    public interface IObjectView: IGizmoTarget
    {
        IObjectViewModel viewModel { get; }

        IBoundsTarget boundsTarget { get; }

        void UpdateDimensions(UnityEngine.Vector3 dimensions);

        event UnityEngine.Events.UnityAction initialConstruction;

        void OnLoadingError();

        bool editable { get; set; }
        bool interactive { get; set; }

        bool measurementEnabled { get; set; }

        /// <summary>
        /// A generic lookup of components attached to the view, returned as an array.
        /// </summary>
        T[] GetComponents<T>();
    }
}
