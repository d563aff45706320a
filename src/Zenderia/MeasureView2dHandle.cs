using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenderia
{
    /// <summary>
    /// The point handle to move the start- / end position of the measurement.
    /// </summary>
    public class MeasureView2dHandle : MonoBehaviour
       , IBeginDragHandler
       , IDragHandler
       , IEndDragHandler
    {
        /// <summary>
        /// The index of this handle  1 for start position, 2 for end position handle.
        /// </summary>
        public int index = 1;

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public MeasureViewModel viewModel { get; set; }

        /// <summary>
        /// The view point of the handle.
        /// </summary>
        public Vector3 point;

        RectTransform rectTransform;

        Camera cameraRef;

        /// <summary>
        /// Awake.
        /// </summary>
        void Awake()
        {
           rectTransform = this.transform as RectTransform;
           cameraRef = MainCamera.Instance.camera;
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        void LateUpdate()
        {
            // set screen position respectively to view coordinated
            var position2D = cameraRef.WorldToScreenPoint(point) * MainController.guiScaleInverse;
            // Screen pixels scaled into canvas units, so the handle sits over its world point.
            rectTransform.anchoredPosition = position2D;
        }


        /// <summary>
        /// Remove this instance.
        /// </summary>
        public void OnRemove()
        {
            Destroy(this.gameObject);
       
        }


        // ==================================================================================
        // -     EVENT HANDLING
        // ==================================================================================

        /// <summary>
        /// Raises the begin drag event.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // The selection is cleared before the drag moves anything.
            SelectionManager.ClearSelection();
            MainController.currentAppMain.OnPlanElementDragStart();
        }

        /// <summary>
        /// Raises the drag event.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnDrag(PointerEventData eventData)
        {
            // No grab offset is kept, so the end jumps onto the cursor at the first drag event.
            Vector3 screenPoint = MainCamera.Instance.camera.ScreenToWorldPoint(eventData.position);
            // Only 1 and 2 move an end; any other index makes drags do nothing.
            if (index == 1)
            {
                viewModel.point1 = MeshUtils.V3toV2(screenPoint);
                
            }
            else if (index == 2)
            {
                viewModel.point2 = MeshUtils.V3toV2(screenPoint);
            }

        }

        /// <summary>
        /// Raises the end drag event.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnEndDrag(PointerEventData eventData)
        {
            // Called once per drag, after the last point update.
            MainController.currentAppMain.OnPlanElementDragEnd();
        }
    }
}
