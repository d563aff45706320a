/*
 * Adds two-finger rotation to dragging an object view. The first press on the object becomes the
 * primary pointer, and its drag moves the object over the ground. While that pointer is a held
 * finger, Update watches Input touches for a second finger. The second finger records a start
 * angle from both touch positions plus the model rotation, and its movement sets the rotation from
 * the change in that angle. A drag only starts for the pointer recorded in OnPointerDown.
 * OnEndDrag of that pointer ends any rotation, places the object at the final position, notifies
 * the app and releases the primary pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenderia {
public class ObjectViewDragRotate : ObjectViewDrag, IPointerDownHandler, IPointerUpHandler
	{
		#region Private members
		private const float maxDistance = 25f;

		/// <summary>
		/// Any id below this counts as no primary pointer, and int.MinValue serves as the unset
		/// marker for both touch ids.
		/// </summary>
		private const int mouseButtonMin = -2;
		private Vector2 screenOffset;

		int primTouchId = int.MinValue;
		int secTouchId = int.MinValue;
		Vector2 primTouch;
		Vector2 secTouch;

		// rotating
		bool isRotating;
		private float dragRotateStartAngle;
		#endregion Private members

		private void Update()
		{
			// Finger ids are non-negative and mouse ids are negative, so a second touch is
			// searched for only when the primary pointer is a finger.
			if (primTouchId >= 0) {
				if (secTouchId < 0) {
					// Search for a second touch
					for (int i=0; i < Input.touchCount; i++) {
						Touch t = Input.GetTouch(i);
						// Only touches that begin this frame are taken; if several begin together,
						// the last one in the list becomes secondary.
						if (t.phase == TouchPhase.Began) {
							if (t.fingerId != primTouchId) {
								AssignSecondaryTouch(t.fingerId, t.position);
							}
						}
					}
				} else {
					// Track touch
					if (isRotating) {
						bool found = false;
						for (int i=0; i < Input.touchCount; i++) {
							Touch t = Input.GetTouch(i);
							if (t.fingerId == secTouchId) {
								if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
									EndSecondaryTouch(t.position);
								} else {
									SecondaryTouchDrag(t.position);
								}
								found = true;
								break;
							}
						}
						// Locally ended no EventSystem update maybe no callback 
						if (!found) EndSecondaryTouch(secTouch);
					}
				}
			}
		}

		private void AssignSecondaryTouch(int pointerId, Vector2 position)
		{
			secTouchId = pointerId;
			isRotating = true;
			secTouch = position;

			float angle = LinearAlgebraUtils.FullAngle(primTouch, secTouch);
			// The start angle is stored plus the rotation so that the rotation set later is start
			// minus current angle: at angle 1.0 and rotation 0.5 the start is 1.5, and turning the
			// fingers to angle 1.2 gives rotation 0.3.
			dragRotateStartAngle = angle + objectView.viewModel.rotation;
		}

		private void SecondaryTouchDrag(Vector2 position)
		{
			secTouch = position;
			OnDragRotateGesture(primTouch, secTouch);
		}
			
		private void EndSecondaryTouch(Vector2 position)
		{
			secTouch = position;
			// The final angle is applied only while the object is still being dragged.
			if (isDragged) OnDragRotateGesture(primTouch, secTouch);
			isRotating = false;
			secTouchId = int.MinValue;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// Select primary touch (including mouse button)
			if (primTouchId < mouseButtonMin && eventData.currentInputModule.input.touchCount <= 1) {
				// A press becomes primary only while at most one touch is down, so a second finger
				// landing on the object does not take over.
				primTouchId = eventData.pointerId;
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// Reset primary touch when ended before BeginDrag 
			if (primTouchId == eventData.pointerId && !isDragged) {
				primTouchId = int.MinValue;
			}
		}

		public override void OnBeginDrag(PointerEventData eventData)
		{
			if (primTouchId == eventData.pointerId) {
				primTouchId = eventData.pointerId;
				primTouch = eventData.position;

				// The grab offset is the object's screen position minus the pointer position,
				// added back to each later pointer position so the object does not jump under the
				// finger; an object behind the camera (z not positive) gets no offset.
				Vector3 screenPosition = eventData.pointerPressRaycast.module.eventCamera.WorldToScreenPoint(transform.position);
				if ( screenPosition.z <= 0) {
					screenOffset = Vector2.zero;
				} else {
					screenOffset = (Vector2) screenPosition - eventData.position;
				}

				isDragged = true;
				objectView.OnBeginDrag();
			}
		}

		public override void OnDrag(PointerEventData eventData)
		{
			if (isDragged) {
				// Drag events from other pointers still move the object, but they use the last
				// primary position.
				if (eventData.pointerId == primTouchId) {
					primTouch = eventData.position;
				}

				Vector2 position = primTouch;
				OnDragSetPosition(eventData, position);
			}
		}

		public override void OnEndDrag(PointerEventData eventData)
		{
			if (isDragged && primTouchId == eventData.pointerId) {
				primTouch = eventData.position;

				if (isRotating) {
					// When moving finger fast end rotate gesture overshoots
					// End rotate for primTouch
					EndSecondaryTouch(secTouch);
					isDragged = false;
					objectView.OnEndDrag();
					OnDragSetPosition(eventData, eventData.position);

					MainController.currentAppMain.OnPlanElementDragEnd();

					primTouchId = int.MinValue;
				} else {
					isDragged = false;
					objectView.OnEndDrag();
					OnDragSetPosition(eventData, eventData.position);

					MainController.currentAppMain.OnPlanElementDragEnd();

					primTouchId = int.MinValue;
				}
			}
		}
			
		protected void OnDragSetPosition(PointerEventData eventData, Vector2 position)
		{
			Vector2 point;
			// The offset-corrected screen point goes to the event camera's clamped ground lookup
			// with maxDistance 25, and the 2D result is turned into a 3D position for the view.
			eventData.pointerPressRaycast.module.eventCamera.GetGroundPositionClamped(position + screenOffset, out point, maxDistance);
			objectView.OnDragSetPosition(point.V2toV3());
		}

		private void OnDragRotateGesture(Vector2 t1pos, Vector2 t2pos)
		{
			// normalize angle to 0 ... 2PI
			float angle = LinearAlgebraUtils.FullAngle(t1pos, t2pos);
			objectView.OnDragSetRotation(dragRotateStartAngle - angle);
		}

	}
}
