/*
 * Positions a UI bar between two world points projected to the screen. The bar is centred at their
 * midpoint, is as long as their screen distance, and is rotated along the line joining them.
 * Dragging it moves both view model points together, keeping the offset each had from the pointer
 * when the drag began. Display reads the public point1 and point2 fields, while drags write the
 * view model.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace Zenderia
{
    public class DraftMeasurementCenterHandle : MonoBehaviour,
    IBeginDragHandler, IDragHandler, IEndDragHandler
    {

        public Vector3 point1 = Vector3.zero;
        public Vector3 point2 = Vector3.zero;

        /// <summary>
        /// Offsets of each view model point from the pointer's world position, captured in
        /// OnBeginDrag and reused on every drag event.
        /// </summary>
        Vector3 point1Diff = Vector3.zero;
        Vector3 point2Diff = Vector3.zero;

        public DraftMeasurementViewModel viewModel { get; set; }

        private RectTransform rectTransform;
        private Camera cameraRef;

        // Use this for initialization
        void Awake () {
            rectTransform = transform as RectTransform;
            // Needs MainCamera.Instance to exist before this component wakes.
            cameraRef = MainCamera.Instance.camera;
        }


        // Update is called once per frame
        void LateUpdate () {
            
            Vector2 screenPoint1 = cameraRef.WorldToScreenPoint( point1 );
            Vector2 screenPoint2 = cameraRef.WorldToScreenPoint( point2 );

            // Midpoint of the two screen points, multiplied by guiScaleInverse into
            // anchored-position units. For example, x values 100 and 300 with guiScaleInverse 0.5
            // give x 100.
            Vector2 screenCenterPoint = Vector2.Lerp( screenPoint1, screenPoint2, 0.5f );
            rectTransform.anchoredPosition = screenCenterPoint* MainController.guiScaleInverse;

            // set pixel width for line markers
            rectTransform.sizeDelta = new Vector2( Vector2.Distance( screenPoint1, screenPoint2 ) * MainController.guiScaleInverse, 25.0f * MainController.guiScaleInverse );

            // pretty orientation
            float fullAngle = LinearAlgebraUtils.FullAngle( screenPoint1, screenPoint2 );
            // Rotates about z by the full angle between the two screen points, so the bar follows
            // the measurement line.
            transform.localEulerAngles = new Vector3( 0.0f, 0.0f, fullAngle );
        }

        public void OnRemove(){
            Destroy( gameObject );
        }

        public void OnBeginDrag( PointerEventData eventData ){

            Vector3 screenPointer = cameraRef.ScreenToWorldPoint( eventData.position );

            // Storing offsets lets the bar move by the pointer's movement instead of jumping to
            // centre itself under the pointer.
            point1Diff = viewModel.point1 - screenPointer;
            point2Diff = viewModel.point2 - screenPointer;

        }

        public void OnDrag( PointerEventData eventData ){
            Vector3 screenPointer = cameraRef.ScreenToWorldPoint( eventData.position );

            viewModel.point1 = screenPointer + point1Diff;
            viewModel.point2 = screenPointer + point2Diff;

        }

        /// <summary>
        /// Applies the final pointer position the same way OnDrag does.
        /// </summary>
        public void OnEndDrag ( PointerEventData eventData ){

            Vector3 screenPointer = cameraRef.ScreenToWorldPoint( eventData.position );

            viewModel.point1 = screenPointer + point1Diff;
            viewModel.point2 = screenPointer + point2Diff;

        }

    }

}
