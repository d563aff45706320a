/*
 * Screen handle for one measurement endpoint. Each frame it sits at the projection of its point
 * field. Dragging writes the pointer's world position into the view model's point1 or point2,
 * chosen by index, and any other index leaves the view model unchanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace Zenderia
{
    public class DraftMeasurementHandle : MonoBehaviour,
    IBeginDragHandler, IDragHandler, IEndDragHandler
    {

        public int index = 1;
        public Vector3 point = Vector3.zero;

        public DraftMeasurementViewModel viewModel { get; set; }


        private RectTransform rectTransform;
        private Camera cameraRef;

        // Use this for initialization
        void Awake () {
            rectTransform = transform as RectTransform;
            cameraRef = MainCamera.Instance.camera;
        }


        // Update is called once per frame
        void LateUpdate () {
            // Projects the world point to screen pixels, then scales it by guiScaleInverse into
            // anchored-position units.
            Vector2 point1Screen = cameraRef.WorldToScreenPoint( point ) * MainController.guiScaleInverse;
            rectTransform.anchoredPosition = point1Screen;
        }

        public void OnRemove(){
            Destroy( gameObject );
        }

        public void OnBeginDrag( PointerEventData eventData ){
        }

        public void OnDrag( PointerEventData eventData ){
            // No grab offset is kept, so the endpoint jumps to exactly under the pointer.
            Vector3 pointWorld = cameraRef.ScreenToWorldPoint( eventData.position );
            if( index == 1 ){
                viewModel.point1 = pointWorld;
            }else if( index == 2 ){
                viewModel.point2 = pointWorld;
            }

        }

        /// <summary>
        /// Repeats OnDrag so the release position is written too.
        /// </summary>
        public void OnEndDrag ( PointerEventData eventData ){
            Vector3 pointWorld = cameraRef.ScreenToWorldPoint( eventData.position );
            if( index == 1 ){
                viewModel.point1 = pointWorld;
            }else if( index == 2 ){
                viewModel.point2 = pointWorld;
            }
        }
    }

}
