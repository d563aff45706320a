// Stand-in for BaseRaycaster (a source of hits for the event system while enabled) and PhysicsRaycaster (its
// camera's ray against the colliders).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        // In the order they were enabled.
        internal static readonly List<BaseRaycaster> enabledRaycasters = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }

        // How the event system ranks this raycaster's hits against others' (see EventSystem.RaycastAll); lowest by default.
        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!enabledRaycasters.Contains(this)) enabledRaycasters.Add(this);
        }

        protected override void OnDisable()
        {
            enabledRaycasters.Remove(this);
            base.OnDisable();
        }
    }

    [RequireComponent(typeof(Camera))]
    public class PhysicsRaycaster : BaseRaycaster
    {
        // The layers it hits, of those its camera shows.
        public LayerMask eventMask { get; set; } = -1;

        public override Camera eventCamera
        {
            get
            {
                var own = GetComponent<Camera>();
                return own != null ? own : Camera.main;
            }
        }

        // The colliders on the pointer's ray from the near clip plane, nearest first, as deep as the view goes.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var cam = eventCamera;
            if (cam == null || !cam.pixelRect.Contains(eventData.position)) return;
            var ray = cam.ScreenPointToRay(eventData.position);
            foreach (var hit in Physics.RaycastAll(ray, cam.farClipPlane - cam.nearClipPlane, cam.cullingMask & eventMask))
                resultAppendList.Add(new RaycastResult { gameObject = hit.collider.gameObject, module = this, distance = hit.distance });
        }
    }
}
