/*
 * Shows a measurement between two points, drawn as one Measurement line plus two endpoint handles,
 * a center handle and an input field, all sharing one DraftMeasurementViewModel.
 * CreateDraftMeasurement loads the prefab, sets the view model and then runs Init, which builds
 * the line and the handles. SetUser hooks the user's changed and removed events and redraws. Each
 * change that keeps the points apart moves the line and handles to the user's points and rewrites
 * the text. Reset writes the view model's points from an image's width, or across the middle of
 * the screen when there is no image.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenderia.Planner;

namespace Zenderia
{
    public class DraftMeasurement : MonoBehaviour
    {
        public const float DraftMeasurementMinDistance = 0.001f;
        public DraftMeasurementHandle handle1 { get; private set; }
        public DraftMeasurementHandle handle2 { get; private set; }
        public DraftMeasurementCenterHandle centerHandle { get; private set; }
        public DraftMeasurementInputField textContent { get; private set; }
        Measurement measurement;
        public DraftMeasurementViewModel viewModel { get; set; }

        private IDraftMeasurementUser user;
        bool valid = true;


        //on Enable for plan, object created before
        void OnEnable()
        {
            // Prefab instantiation enables the component before Init has created the line, so this
            // check skips that first call.
            if (measurement != null)
            {
                SetVisible(true);
            }
        }

        void OnDisable()
        {
            SetVisible(false);
        }

        void OnDestroy()
        {
            PlannerInterface.unitChanged -= OnUnitChanged;
            UnregisterUserEvents();

            Destroy(measurement.gameObject);

        }

        void SetVisible(bool visible)
        {
            measurement.ShowMeasurementsChanged(visible);
            // The handles and input field are children of this object, so deactivating it hides
            // them too; the line is not a child and is hidden through ShowMeasurementsChanged
            // instead.
            gameObject.SetActive(visible);
        }

        /*
         * event handling
         */
        public static DraftMeasurement CreateDraftMeasurement(Transform parent, DraftMeasurementViewModel draftMeasurementModel)
        {

            GameObject prefab = Resources.Load<GameObject>("Prefabs/DraftMeasurement");
            GameObject instance = Instantiate(prefab);


            instance.transform.SetParent(parent, false);
            var draftMeasurement = instance.GetComponent<DraftMeasurement>();
            if (draftMeasurement != null)
            {
                // The view model must be set before Init, because CreateHandles copies it into
                // every handle and into the input field.
                draftMeasurement.viewModel = draftMeasurementModel;
                draftMeasurement.Init(draftMeasurement.transform.parent);
                draftMeasurement.SetVisible(false);
            }

            return draftMeasurement;
        }

        public void Init(Transform parent)
        {
            Measurement measurementPrefab = Resources.Load<Measurement>(Measurement.MEASUREMENT_PREFAB_PATH);
            var newMeasurement = Instantiate<Measurement>(measurementPrefab);

            newMeasurement.customOffset = 5;
            newMeasurement.showSideLines = false;
            newMeasurement.ShowMeasurementsChanged(false);
            newMeasurement.Init();
            measurement = newMeasurement;

            PlannerInterface.unitChanged += OnUnitChanged;



            // The handles are parented to this object's own transform, not to the parent passed to
            // Init.
            CreateHandles (transform);


        }

        void CreateHandles (Transform parent) {
            centerHandle = Instantiate<DraftMeasurementCenterHandle>(Resources.Load<DraftMeasurementCenterHandle>("Prefabs/DraftMeasurementCenterHandle"));
            centerHandle.viewModel = viewModel;
            centerHandle.transform.SetParent (parent, false);

            handle1 = Instantiate<DraftMeasurementHandle>(Resources.Load<DraftMeasurementHandle>("Prefabs/DraftMeasurementHandle"));
            handle1.index = 1;
            handle1.viewModel = viewModel;
            handle1.transform.SetParent (parent, false);

            handle2 = Instantiate<DraftMeasurementHandle>(Resources.Load<DraftMeasurementHandle>("Prefabs/DraftMeasurementHandle"));
            handle2.index = 2;           
            handle2.viewModel = viewModel;
            handle2.transform.SetParent (parent, false);


            textContent = Instantiate<DraftMeasurementInputField>(Resources.Load<DraftMeasurementInputField>("Prefabs/DraftMeasurementInputField"));
            textContent.viewModel = viewModel;
            textContent.transform.SetParent (parent, false);
        }



        public void SetUser(IDraftMeasurementUser newUser)
        {
            if (user != null)
            {
                UnregisterUserEvents();
            }
            user = newUser;

            RegisterUserEvents();
            enabled = true;
            // Visibility is switched on before OnUserChanged, so the redrawn line and handles are
            // active.
            SetVisible(true);
            OnUserChanged();
        }

        public void UnsetUser()
        {
            if (user != null)
            {
                UnregisterUserEvents();
                user = null;
                enabled = false;
            }
        }

        public void Reset (ImageViewModel ivm) {
            Vector3 point1, point2;
            // This value is used for the label only when no image is given; with an image the
            // label shows the image's width.
            float totalDistance = 1000;
            if (ivm != null) {
                var calcSize = ivm.calcSize;
                calcSize.y = 0;
                calcSize.z = 0;
                // Only the x extent is kept, so the two points lie on a line through the image
                // center, half the image width to each side.
                point1 = ivm.position - calcSize/2;
                point2 = ivm.position + calcSize/2;
                viewModel.point1 = point1;
                viewModel.point2 = point2;
                totalDistance = calcSize.x;
            } else {
                // Without an image, the points sit at one third and two thirds of the screen width
                // at half its height, and the main camera converts them to world positions.
                point1 = new Vector3(Screen.width / 3, Screen.height / 2, 0);
                point2 = new Vector3(Screen.width * 2/3, Screen.height / 2, 0);

                viewModel.point1 = MainCamera.Instance.camera.ScreenToWorldPoint(point1);
                viewModel.point2 = MainCamera.Instance.camera.ScreenToWorldPoint(point2);
            }

            // The distance is scaled by VIEW_TO_MODEL_FACTOR and formatted in the short form of
            // the current planner unit.
            viewModel.label = PlannerInterface.formatMMValueToUnitString(totalDistance * VectorExtension.VIEW_TO_MODEL_FACTOR, MainController.plannerSettings.unit, UnitFormatType.Short) + "";

        }

        private void RegisterUserEvents()
        {
            if (user != null)
            {
                user.changed += OnUserChanged;
                user.removed += OnUserRemoved;
            }
        }

        private void UnregisterUserEvents()
        {
            if (user != null)
            {
                user.changed -= OnUserChanged;
                user.removed -= OnUserRemoved;
            }
        }

        private void OnUnitChanged()
        {
            measurement.UnitChanged();
        }
        private void OnUserRemoved()
        {
            UnsetUser();
        }

        private void OnUserChanged()
        {
            var point1 = user.point1;
            var point2 = user.point2;


            // Points closer than the minimum leave the line, handles and text as they were last
            // drawn.
            valid = Vector3.Distance(point1, point2) >= DraftMeasurementMinDistance;
            if (valid)
            {
                measurement.startPoint = point1;
                measurement.endPoint = point2;
                measurement.ShowMeasurementsChanged(true);
                measurement.UpdateMeasurements();
                measurement.Init();

                handle1.point = point1;
                handle2.point = point2;

                centerHandle.point1 = point1;
                centerHandle.point2 = point2;

                // The text comes from the view model's cleanedValue in the long unit format, not
                // from the distance between the points.
                textContent.textContent.text = PlannerInterface.formatMMValueToUnitString(viewModel.cleanedValue, MainController.plannerSettings.unit, UnitFormatType.Long);


            }
        }

        private void OnDraftUpdated(float distance, Vector3 position, Vector3 direction)
        {
            measurement.startPoint = position + direction;
            // The end lies distance units from the start along direction. For example, position at
            // the origin, direction (0, 0, 1) and distance 2 give a start of (0, 0, 1) and an end
            // of (0, 0, 3).
            measurement.endPoint = measurement.startPoint + direction.normalized * distance;
            measurement.UpdateMeasurements();
        }
    }
}
