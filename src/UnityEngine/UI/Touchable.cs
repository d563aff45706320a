/*
 * An invisible UI graphic: its mesh is emptied, yet it accepts raycast hits while isActive is
 * true.
 */
using UnityEngine;

namespace UnityEngine.UI{
    public class Touchable : Graphic {

        public bool isActive = true;

        public override bool Raycast(Vector2 sp, Camera eventCamera)
        {
            return isActive;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
