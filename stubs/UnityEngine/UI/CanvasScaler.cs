// Stand-in for CanvasScaler at a constant pixel size: its scale factor is its canvas's, kept so every frame.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        float scale = 1;

        public float scaleFactor { get => scale; set { scale = value; Apply(); } }
        public float referencePixelsPerUnit { get; set; } = 100;

        protected override void OnEnable()
        {
            base.OnEnable();
            Apply();
        }

        void Update() => Apply();

        void Apply()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas != null && isActiveAndEnabled && canvas.scaleFactor != scale) canvas.scaleFactor = scale;
        }
    }
}
