using System;
using Zenderia.Planner;
using UnityEngine;
using UnityEngine.Events;
using Rapi;

namespace Zenderia
{
    /**
    * object ViewModel interface
    */
    public interface IObjectViewModel : IViewModel, IRotatable, IPositionable
    {
        String id { get; }

        IObjectView view { get; }

        // the color, if no color is given, default color declared in type will be used
        Nullable<Color> color { get; }

        Vector3 dimensions { get; }

        bool isLocked { get; }

        ObjectType objectType { get; }

        bool isWallSection { get; }

        // With setter method to preserve compatibility with the plan
        int configurationId { get; set; }

        /// <summary>
        /// These are separate flags, so a configurable object may not have its configuration loaded
        /// yet.
        /// </summary>
        bool isConfigurable { get; }
        bool isConfigurationLoaded { get; }

        /*
        * @return if the dimensions should change, show ObjectGizmos for scaling the object
        */
        bool scalable { get; }

        /*
        * @return if the item can be flipped
        */
        bool isFlipable { get; }

        /// <summary>
        /// Flip state is read-only here; RequestFlip is the only flip operation this interface
        /// offers.
        /// </summary>
        bool flipX { get; }

        bool flipY { get; }

        bool rotatable {get; }

        void SetDimensions(Vector3 newDimensions, Anchor anchor);

        void RequestInspector();

        ObjectIconsMenu.ObjectIconFeature GetFeatures();

        void RequestDuplicate();

        void RequestFlip();
    }
}
