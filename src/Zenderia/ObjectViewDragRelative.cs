/*
 * Drag handler that moves an object view along the ground while keeping the offset between the
 * touch point and the object's screen position, so the object doesn't jump under the finger. The
 * height is frozen at drag start. Each drag event projects the offset pointer onto the ground with
 * a limit of 25 and hands the result to the object view. The end event applies a final position
 * before calling OnEndDrag.
 */
using UnityEngine;

namespace Zenderia
{
    public class ObjectViewDragRelative : ObjectViewDrag
    {
        const float maxDistance = 25.0f;
        Vector2 screenOffset;

        public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            var screenPoint = eventData.pointerPressRaycast.module.eventCamera.WorldToScreenPoint(transform.position);
            // When the object is behind the camera (z <= 0) its screen point is meaningless, so no
            // offset is kept.
            if (screenPoint.z <= 0)
            {
                screenOffset = Vector2.zero;
            }
            else
            {
                // For example, an object at screen point (500,300) and a touch at (480,310) give
                // an offset of (20,-10).
                screenOffset = (Vector2)screenPoint - eventData.position;
            }

            isDragged = true;
            originalPositionY = transform.position.y;
            objectView.OnBeginDrag();
        }

        public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            OnDragSetPosition(eventData);
        }

        public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            isDragged = false;

            OnDragSetPosition(eventData);

            objectView.OnEndDrag();
        }

        protected override void OnDragSetPosition(UnityEngine.EventSystems.PointerEventData eventData)
        {
            Vector2 positionOnGround;
            eventData.pointerPressRaycast.module.eventCamera.GetGroundPositionClamped(eventData.position + screenOffset, out positionOnGround, maxDistance);

            var newWorldPosition = MeshUtils.V2toV3(positionOnGround);
            // The original height replaces the ground height, so the object slides horizontally.
            newWorldPosition.y = originalPositionY;

            objectView.OnDragSetPosition(newWorldPosition);
        }
    }
}
