// Stand-in for Unity's Graphic and its kinds (Image, RawImage, Text): colour, raycast target and rect; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        protected Graphic() { }

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;

        // The nearest canvas among this object and its parents.
        public Canvas canvas => GetComponentInParent<Canvas>();

        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;

        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        protected Image() { }
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class RawImage : MaskableGraphic
    {
        protected RawImage() { }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        protected Text() { }

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }

        // Approximated: the longest line at half the font size per character.
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in m_Text.Split('\n')) longest = Mathf.Max(longest, line.Length);
                return longest * m_FontSize * 0.5f;
            }
        }
    }

    public class VertexHelper
    {
        public void Clear() { }
    }
}
