using UnityEngine;
using UnityEngine.Events;

namespace Zenderia
{
    /// <summary>
    /// A component that the object icons menu serves; the menu places itself at objectIconsPosition,
    /// or at the last click when that is null.
    /// </summary>
    public interface IObjectIconsUser
    {
        ObjectIconsMenu.ObjectIconFeature GetFeatures();
        Vector2? objectIconsPosition { get; }
        event UnityAction changed;
        event UnityAction removed;
        void RequestRemove();
    }

    /// <summary>
    /// The actions of the object icons menu; each runs only on a user that implements it.
    /// </summary>
    public interface IInspectable
    {
        void RequestInspector();
    }

    public interface IDuplicateable
    {
        void RequestDuplicate();
    }

    public interface IFlipable
    {
        void RequestFlip();
    }

    public interface IConfigurable
    {
        void RequestConfigure();
    }

    public interface IOpenConstructionCatalog
    {
        void RequestOpenConstructionCatalog();
    }

    public interface IRemoveable
    {
        void RequestRemove();
    }
}
