// Stand-in for Graphic and its kinds (Image, RawImage, Text): colour, raycast target and rect; nothing is drawn.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;

        // The nearest canvas among this object and its parents.
        public Canvas canvas => GetComponentInParent<Canvas>();

        // Whether a hit on its rect counts.
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;

        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic { }

    public class Text : Graphic
    {
        const int fontSize = 14;
        string content = "";

        public string text { get => content; set => content = value ?? ""; }

        // Approximated: the longest line at half the font size per character.
        public float preferredWidth => content.Split('\n').Max(line => line.Length) * fontSize * 0.5f;
    }

    public class VertexHelper
    {
        public void Clear() { }
    }
}
