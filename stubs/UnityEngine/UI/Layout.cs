// Stand-in for Unity's layout types: the controller interfaces, LayoutElement as plain data, no rebuild pass.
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
        [SerializeField] float m_PreferredWidth = -1;
        protected LayoutElement() { }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
