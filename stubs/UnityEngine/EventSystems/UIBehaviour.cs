// Stand-in for UIBehaviour: the base of the event system and UI components, with the messages the scripts override.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;

        // Called when the rect of its RectTransform changed.
        protected virtual void OnRectTransformDimensionsChange() { }
        internal void RectTransformDimensionsChanged() => OnRectTransformDimensionsChange();
    }
}
