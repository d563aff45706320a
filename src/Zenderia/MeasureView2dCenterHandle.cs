using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenderia
{
    /// <summary>
    /// The point handle to move the whole measurement.
    /// </summary>
    public class MeasureView2dCenterHandle : MonoBehaviour
                                          , IBeginDragHandler
                                          , IDragHandler
                                          , IEndDragHandler
    {
        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public MeasureViewModel viewModel { get; set; }

        /// <summary>
        /// Start position.
        /// </summary>
        public Vector3 point1;

        /// <summary>
        /// End position.
        /// </summary>
        public Vector3 point2;

        /// <summary>
        /// Diff for start position point 1 during a drag operation.
        /// </summary>
        Vector3 point1Diff;

        /// <summary>
        /// Diff for end position point 2 during a drag operation.
        /// </summary>
        Vector3 point2Diff;

        RectTransform rectTransform;

        Camera cameraRef;

        /// <summary>
        /// sets the references
        /// </summary>
        void Awake()
        {
            rectTransform = this.transform as RectTransform;
            cameraRef = MainCamera.Instance.camera;
        }

        /// <summary>
        /// sets position and orientation
        /// </summary>
        void LateUpdate()
        {
            // get 2d positions of handles
            var start2D = cameraRef.WorldToScreenPoint(point1);
            var end2D = cameraRef.WorldToScreenPoint(point2);

            //get position of middle point in between
            var center = Vector3.Lerp(start2D, end2D, 0.5f);
            // Midpoint in screen pixels, converted to canvas units.
            rectTransform.anchoredPosition = center * MainController.guiScaleInverse;

            //calculate angle start / end one
            float angle = LinearAlgebraUtils.FullAngle(point1, point2);
            this.transform.localEulerAngles = new Vector3(0, 0, angle);
        }

        /// <summary>
        /// Handle removal.
        /// </summary>
        public void OnRemove()
        {
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Raises the begin drag event.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Each end's offset from the grab point is kept, so the measurement does not jump onto
            // the cursor when the drag starts.
            Vector3 pos = MainCamera.Instance.camera.ScreenToWorldPoint(eventData.position);
        
            // Taken from the view model, not from point1/point2, which only place this handle.
            this.point1Diff = MeshUtils.V2toV3(viewModel.point1) - pos;
            this.point2Diff = MeshUtils.V2toV3(viewModel.point2) - pos;

            // The drag begins with the selection cleared.
            SelectionManager.ClearSelection();
            MainController.currentAppMain.OnPlanElementDragStart();
        }

        /// <summary>
        /// Raises the drag event.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnDrag(PointerEventData eventData)
        {
            Vector3 screenPoint = MainCamera.Instance.camera.ScreenToWorldPoint(eventData.position);
        
            // Both ends move by the same cursor delta, so length and direction stay unchanged.
            viewModel.point1 = MeshUtils.V3toV2(screenPoint + point1Diff);
            viewModel.point2 = MeshUtils.V3toV2(screenPoint + point2Diff);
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
