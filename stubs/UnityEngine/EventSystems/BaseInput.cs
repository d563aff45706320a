// Stand-in for Unity's BaseInput: the input an input module reads, taken from UnityEngine.Input.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Passes each query to Input, except touchSupported, which is always false where Unity reads
    /// Input.touchSupported.
    /// </summary>
    public class BaseInput : UIBehaviour
    {
        public virtual Vector2 compositionCursorPos { get; set; }
        public virtual bool mousePresent => Input.mousePresent;
        public virtual Vector2 mousePosition => Input.mousePosition;
        public virtual bool GetMouseButton(int button) => Input.GetMouseButton(button);
        public virtual bool GetMouseButtonDown(int button) => Input.GetMouseButtonDown(button);
        public virtual bool GetMouseButtonUp(int button) => Input.GetMouseButtonUp(button);
        public virtual bool touchSupported => false;
        public virtual int touchCount => Input.touchCount;
        public virtual Touch GetTouch(int index) => Input.GetTouch(index);
    }
}
