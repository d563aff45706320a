// Stand-in for the layout types the scripts use: the controller interfaces, LayoutElement as plain data, no rebuild pass.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController { }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1;
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
