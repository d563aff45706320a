/*
 * Places a label input field at the screen midpoint of the view model's two points and feeds
 * edited text back into the view model label. Start subscribes to the field's end-edit event,
 * which calls ValidateInput. Because LateUpdate reads viewModel every frame, viewModel must be
 * assigned before the first LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace Zenderia
{
    public class DraftMeasurementInputField : MonoBehaviour {

        
        [SerializeField]
        public InputField textContent;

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

            Vector2 screenPoint1 = cameraRef.WorldToScreenPoint( viewModel.point1 );
            Vector2 screenPoint2 = cameraRef.WorldToScreenPoint( viewModel.point2 );

            Vector2 screenCenterPoint = Vector2.Lerp( screenPoint1, screenPoint2, 0.5f );
            // When the points are closer than 80*guiScale screen pixels, the field is raised 30
            // units above the midpoint. For example, at guiScale 2 the threshold is 160 pixels.
            if( Vector2.Distance( screenPoint1, screenPoint2 ) < 80.0f*MainController.guiScale ){
                rectTransform.anchoredPosition = screenCenterPoint* MainController.guiScaleInverse + new Vector2(0.0f, 30.0f);
            }else{
                rectTransform.anchoredPosition = screenCenterPoint* MainController.guiScaleInverse;
            }

        }

        public void OnRemove(){
            Destroy( gameObject );
        }

        public void ValidateInput(){
            // Only non-empty text is copied to the label, so clearing the field keeps the previous
            // label.
            if (textContent.text.Length > 0){
                viewModel.label = textContent.text;
            }else if(textContent.text.Length == 0){
            }

        }

        private void InputFieldOnEndEdit(InputField input){
            ValidateInput();
        }

        public void Start(){
            // The anonymous delegate ignores the submitted string and passes textContent.
            textContent.onEndEdit.AddListener(delegate { InputFieldOnEndEdit(textContent);});
        }


    }

}
