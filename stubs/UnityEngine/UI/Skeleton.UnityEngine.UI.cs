// SKELETON generated from the API survey; to be replaced by real code
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
namespace UnityEngine.UI
{
    public partial class CanvasScaler : UIBehaviour
    {
        public float referencePixelsPerUnit { get; set; }
        public float scaleFactor { get; set; }
    }

    public abstract partial class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; }
        protected virtual void OnPopulateMesh(VertexHelper vh) => throw null;
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => throw null;
        public virtual bool raycastTarget { get; set; }
        public RectTransform rectTransform { get; }
    }

    public partial class GraphicRaycaster : BaseRaycaster
    {
        public override int sortOrderPriority { get; }
    }

    public partial interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public partial interface ILayoutSelfController : ILayoutController
    {
    }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public partial class InputField : Selectable
    {
        public void ActivateInputField() => throw null;
        public InputField.SubmitEvent onEndEdit { get; set; }
        public override void Select() => throw null;
        public string text { get; set; }
        public Text textComponent { get; set; }
    }

    public partial class LayoutElement : UIBehaviour
    {
        public virtual float preferredWidth { get; set; }
    }

    public static partial class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) => throw null;
    }

    public partial class RawImage : MaskableGraphic
    {
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; }
    }

    public partial class Text : MaskableGraphic
    {
        public float preferredWidth { get; }
        public virtual string text { get; set; }
    }

    public partial class VertexHelper
    {
        public void Clear() => throw null;
    }
}
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic { }
    public partial class InputField { public class SubmitEvent : UnityEngine.Events.UnityEvent<string> { } }
    public partial class GraphicRaycaster { public override Camera eventCamera => throw null; public override void Raycast(UnityEngine.EventSystems.PointerEventData eventData, System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult> resultAppendList) => throw null; }
    public partial class Selectable { public virtual void Select() => throw null; }
}
