/*
 * Shared context of a view. It exposes the view type, a settable view mode, editability and wall
 * drawing state, each with change events. Isolation mode is entered with an object and exited
 * without one, and its events carry the isolated object.
 */
using Zenderia.Planner;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Rapi;

namespace Zenderia
{
    public delegate void ContextEvent (IContext Context);
    /// <summary>
    /// Unlike ContextEvent, this also passes the object being isolated.
    /// </summary>
    public delegate void IsolationModeEvent (IContext Context, IObjectView isolatedObject);

    public interface IContext
    {

        event ContextEvent editableChanged;
        event ContextEvent viewModeChanged;
        /// <summary>
        /// This is a second event for view mode changes, separate from viewModeChanged; the
        /// interface does not fix the order in which they are raised.
        /// </summary>
        event ContextEvent viewModeChangedPre;

        event ContextEvent wallDrawingActiveChanged;

        ViewType viewType { get; }
        /// <summary>
        /// The view mode can be set here, while viewType is read-only.
        /// </summary>
        ViewMode viewMode { get; set; }
        
        bool editable { get; }

        bool wallDrawingActive { get; set; }
        IObjectView isolatedObject { get; }
        bool isolationMode { get;  }
        void EnterIsolationMode(IObjectView obj);
        void ExitIsolationMode();
        event IsolationModeEvent enterIsolationMode;
        event IsolationModeEvent exitIsolationMode;
    }
}
