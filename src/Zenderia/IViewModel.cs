using System;
using UnityEngine;
using Rapi;

namespace Zenderia
{
    /**
     * common IView interface providing acces to the context
     */
    public interface IViewModel
    {
        event UnityEngine.Events.UnityAction changed;
        event UnityEngine.Events.UnityAction removed;

        /**
         * request for removal of this object (e.g. by a user action)
         */
        void RequestRemove();

        IContext context { get; }
    }

    /// <summary>
    /// TopOrthogonal is zero, so an unset ViewMode reads as top orthogonal; _2d is another name for it.
    /// </summary>
    public enum ViewMode {
        TopOrthogonal,
        FreePerspective,
        _2d = TopOrthogonal
    }

    public enum ViewType {
        None,
        Plan,
        Augmented,
        Object
    }

    /// <summary>
    /// Backed by sbyte, so it takes one byte; Null is zero, the value of an unset field.
    /// </summary>
    public enum State : sbyte {
        Null,
        Created,
        Destroyed
    }

}
