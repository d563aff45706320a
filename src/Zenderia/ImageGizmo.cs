/*
 * Draws a flat rectangle gizmo over the selected plan image and lets handles rotate it. SetTarget
 * subscribes to the target's changed and removed events, and each change re-places and re-sizes
 * the rectangle from the target. ImageGizmoRotator handles forward their drag events to
 * RotateStart, Rotate and RotateEnd, which write the new rotation back to the target. The camera
 * controller is static and shared by every gizmo. It must be set before SetTarget, because
 * UpdateView reads it without a null check.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Zenderia.Planner;

namespace Zenderia {
	public class ImageGizmo : UIBehaviour {

		/// <summary>
		/// Static, so one controller set through any gizmo serves all of them.
		/// </summary>
		static OrthoBoundsCameraController _cameraController = null;

        [SerializeField]
        GameObject rotators = null;
        [SerializeField]
        GameObject[] constantRotators = null;
        [SerializeField]
        GameObject scalers = null;
        [SerializeField]
        GameObject[] constantScalers = null;
        [SerializeField]
        GameObject[] scalersNonX = null;

        IPlanImageViewModel target = null;
        private const float MIN_POSITION_Y = 0.01f;

        Vector3 worldStartPoint;
        Vector2 localStartPoint;
        Anchor scaleAnchor;
        Vector3 scaleMask;
        Vector3 oldDimensions;

        public void SetCameraController(OrthoBoundsCameraController cameraController) {
            _cameraController = cameraController;
            _cameraController.changed += UpdateView;
        }

        public void UnsetCameraController() {
            if (_cameraController != null) {
                _cameraController.changed -= UpdateView;
                _cameraController = null;
            }
        }

        /// <summary>
        /// Keeps handle sizes in step with camera zoom: orthoSize 3 and guiScale 2 give a scale of
        /// 1 on X and Y.
        /// </summary>
        protected void UpdateView() {
            var size = _cameraController.orthoSize * MainController.guiScale / 6f;

            for (int i = 0; i < constantRotators.Length; i++) {
                constantRotators[i].transform.localScale = new Vector3(size, size, 1);
            }

            for (int i = 0; i < constantScalers.Length; i++) {
                constantScalers[i].transform.localScale = new Vector3(size, size, 1);
                // Constant scalers are resized but also hidden on every view update.
                constantScalers[i].SetActive(false);
            }
        }

        public void Disable() {
            UnsetTarget();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the gizmo only when it currently shows this exact target, so a null argument or
        /// another target leaves it untouched.
        /// </summary>
        public void DisableForTarget(IPlanImageViewModel target = null) {
            if (target != null && this.target == target) {
                UnsetTarget();
                gameObject.SetActive(false);
            }
        }

        public void SetTarget(IPlanImageViewModel target) {
            // The previous target's events no longer move or hide the gizmo.
            UnsetTarget();
            this.target = target;
            gameObject.SetActive(true);

            // Places the gizmo on the target before subscribing, so it is correct even if no
            // change event follows.
            TargetUpdated();

            target.changed += TargetUpdated;
            target.removed += TargetRemoved;

            UpdateView();
        }

        private void UnsetTarget() {
            if (target != null) {
                target.changed -= TargetUpdated;
                target.removed -= TargetRemoved;
            }
        }

        private void TargetUpdated() {
            // The small Y lift keeps the gizmo just above the surface the image lies on.
            transform.position = target.GetGizmoPosition() + new Vector3(0, MIN_POSITION_Y, 0);
            // The 90 degree X turn lays the UI rectangle flat, and only the target's Y rotation is
            // kept as the heading.
            transform.rotation = Quaternion.Euler(90, target.rotation.y, 0);

            var bounds = target.calcSize;
            // Add a bit space on the sides and the back, so the area behind and  around the item can be clicked to select.
            bounds.x += 0.3f;
            // For example, a calcSize x of 1.0 becomes 1.3.
            bounds.z += 0.3f;
            (transform as RectTransform).sizeDelta = MeshUtils.V3toV2(bounds);
        }

        private void TargetRemoved() {
            Disable();
        }

        public void RotateStart(PointerEventData eventData) {
            // Stores the press point in the rectangle's local space; UpdateRotate measures each
            // drag angle from it.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localStartPoint);
        }

        public void Rotate(PointerEventData eventData) {
            UpdateRotate(eventData);
        }

        public void RotateEnd(PointerEventData eventData) {
            UpdateRotate(eventData);

            // Called only after the final rotation has been written to the target.
            PlannerInterface.endInteraction();
        }

        private void UpdateRotate(PointerEventData eventData) {
            Vector2 localPoint;
            // If the pointer cannot be mapped into the rectangle, the drag step is ignored and the
            // rotation stays as it was.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localPoint)) {
                return;
            }

            var angle = LinearAlgebraUtils.Angle(localStartPoint, localPoint);

            transform.rotation *= Quaternion.Euler(0, 0, -angle);

            // Removes the flat-laying X tilt again, so the target gets the rotation in its own
            // frame.
            var targetRotation = transform.rotation * Quaternion.Euler(-90, 0, 0);
            target.rotation = new Vector3(targetRotation.eulerAngles.x, targetRotation.eulerAngles.y, targetRotation.eulerAngles.z);
        }
    }

    public class ImageGizmoRotator : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {

        ImageGizmo master;

        protected override void Awake() {
            // Expects the gizmo three levels above each handle in the hierarchy.
            master = transform.parent.parent.parent.GetComponent<ImageGizmo>();
        }

        public void OnPointerEnter(PointerEventData eventData) {
            // Gray marks the hovered handle; exit restores white.
            GetComponent<Image>().color = Color.gray;
        }

        public void OnPointerExit(PointerEventData eventData) {
            GetComponent<Image>().color = Color.white;
        }

        public void OnBeginDrag(PointerEventData eventData) {
            master.RotateStart(eventData);
        }

        public void OnDrag(PointerEventData eventData) {
            master.Rotate(eventData);
        }

        public void OnEndDrag(PointerEventData eventData) {
            master.RotateEnd(eventData);
        }
    }

    public struct ItemParameter {
        public string id;
        public Vector3? dimensions;
        public bool flipX;
        public bool flipY;
        public Color? color;

        /// <summary>
        /// Fills only id and dimensions; flips start false and color null.
        /// </summary>
        public ItemParameter (string id, Vector3 dimensions) {
            this.id = id;
            this.dimensions = dimensions;
            this.flipX = false;
            this.flipY = false;
            this.color = null;
        }
    }
}
