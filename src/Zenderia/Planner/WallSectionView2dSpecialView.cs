/*
 * Parents a special view under a given transform and tints it; the first color change takes a
 * per-instance material from the main renderer and reuses it afterward.
 */
using UnityEngine;

namespace Zenderia.Planner
{
    public class WallSectionView2dSpecialView : MonoBehaviour
    {
        [SerializeField]
        private Renderer myRenderer;

        [SerializeField]
        private Renderer slaveRenderer;

        private Material material;

        public void Init(Transform parent)
        {
            transform.SetParent(parent, false);
        }

        public void SetColor(Color newColor)
        {
            // each instance has its own material
            if (material == null)
            {
                material = myRenderer.material;
                if (slaveRenderer != null)
                {
                    // Sharing one material means every later tint recolors both renderers through
                    // one color assignment.
                    slaveRenderer.material = material;
                }
            }
            material.color = newColor;
        }
    }
}
