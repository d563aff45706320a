/*
 * Holds shared view state for the running scene: editability, view type, view mode, wall drawing,
 * and the isolated object. Each setter raises its event only when the value actually changes. One
 * instance at a time is published through the static active property: the constructor claims the
 * slot, and Destroy releases it only if this instance holds it.
 */
using UnityEngine;

namespace Zenderia
{
    public class Context : IContext
    {
        static Context _active = null;
        public static Context active { 
            get
            {
                return _active;
            }
            private set
            {
                // Unity's Debug.Assert logs on failure and does not throw. A second Context built
                // before Destroy therefore logs an error and still replaces the first.
                Debug.Assert(_active == null);
                _active = value;
            }
        }

        bool _editable;
        ViewType _viewType;
        ViewMode _viewMode;
        bool _wallDrawingActive;
        IObjectView _isolatedObject;

        public ViewType viewType {
            get
            {
                return _viewType;
            }
        }

        public event ContextEvent editableChanged;

        public event ContextEvent viewModeChanged;

        public event ContextEvent viewModeChangedPre;

        public ViewMode viewMode
        {
            get
            {
                return _viewMode;
            }
            set
            {
                // viewModeChangedPre fires after _viewMode is already updated, so its handlers
                // read the new mode. It is only ordered before viewModeChanged.
                if (value != _viewMode)
                {
                    _viewMode = value;
                    if (viewModeChangedPre != null) viewModeChangedPre(this);
                    if (viewModeChanged != null) viewModeChanged(this);
                }
            }
        }

        public bool editable
        {
            get
            {
                return _editable;
            }
            set
            {
                if (value != _editable)
                {
                    _editable = value;
                    if (editableChanged != null) editableChanged(this);
                }
            }
        }

        public event ContextEvent wallDrawingActiveChanged;

        public bool wallDrawingActive
        {
            get
            {
                return _wallDrawingActive;
            }
            set
            {
                if (value != _wallDrawingActive)
                {
                    _wallDrawingActive = value;
                    if (wallDrawingActiveChanged != null) wallDrawingActiveChanged(this);
                }
            }
        }

        public event IsolationModeEvent enterIsolationMode;

        public event IsolationModeEvent exitIsolationMode;

        public IObjectView isolatedObject {
            get{
                return _isolatedObject;
            }
        }

        public bool isolationMode
        {
            get
            {
                return _isolatedObject != null;
            }
        }

        public void EnterIsolationMode(IObjectView obj)
        {
            // Any existing isolation is ended first, so exitIsolationMode fires for the old object
            // before enterIsolationMode fires for the new one. Passing null leaves isolationMode
            // false but still raises enterIsolationMode.
            if (_isolatedObject != null)
            {
                Debug.LogError("There's already something isolated");
                ExitIsolationMode();
            }
            _isolatedObject = obj;

            if (enterIsolationMode != null)
            {
                enterIsolationMode(this, obj);
            }
        }

        public void ExitIsolationMode()
        {
            // The old object is captured before clearing, so handlers receive it. Calling this
            // with nothing isolated still raises the event, with null.
            IObjectView old = _isolatedObject;
            _isolatedObject = null;

            if (exitIsolationMode != null)
            {
                exitIsolationMode(this, old);
            }
        }

        /// <summary>
        /// Fields are assigned directly here, so no change events fire for the initial values.
        /// </summary>
        public Context(bool editable = true, ViewType viewType = ViewType.None, ViewMode viewMode = ViewMode.FreePerspective, bool wallDrawingActive = false)
        {
            active = this;
            _viewType = viewType;
            _editable = editable;
            _viewMode = viewMode;
            _wallDrawingActive = wallDrawingActive;
        }

        /// <summary>
        /// Only the active slot is released, which lets a new Context be built without failing the
        /// assert. Event subscriptions on this instance are left in place.
        /// </summary>
        public void Destroy()
        {
            if (_active == this) _active = null;
        }
    }
}
