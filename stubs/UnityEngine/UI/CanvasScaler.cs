// Stand-in for Unity's CanvasScaler (constant pixel size): applies its scale factor to the canvas.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] float m_ScaleFactor = 1;
        [SerializeField] float m_ReferencePixelsPerUnit = 100;

        protected CanvasScaler() { }

        public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = value; Handle(); } }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }

        protected override void OnEnable()
        {
            base.OnEnable();
            Handle();
        }

        protected virtual void Update() => Handle();

        void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas != null && isActiveAndEnabled && canvas.scaleFactor != m_ScaleFactor) canvas.scaleFactor = m_ScaleFactor;
        }
    }
}
