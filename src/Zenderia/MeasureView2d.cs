/*
 * Shows a distance measurement between two plan points with a Measurement label, a handle at each
 * end and a centre handle. SetViewModel must precede Init, because the handles receive the view
 * model when they are created. Init builds the label and handles, refreshes them and adds
 * selection. After that, the view's changed event repositions everything, and its removed event
 * removes the handles and label.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenderia {

public class MeasureView2d : PlanElementView, IPointerClickHandler, IObjectIconsUser, ISelectable {
    public Measurement measurement { get; private set; }
    public MeasureView2dHandle handle1 { get; private set; }
    public MeasureView2dHandle handle2 { get; private set; }
    public MeasureView2dCenterHandle centerHandle { get; private set; }
    private Selectable measureView;
    private UnityEngine.UI.Touchable handle1Touchable;
    private UnityEngine.UI.Touchable handle2Touchable;
    private UnityEngine.UI.Touchable centerHandleTouchable;

	public bool isActive {
		get {
			// The getter reports true only when all three handles are active; the setter switches
			// all three together.
			return centerHandleTouchable.isActive &&
				handle1Touchable.isActive &&
				handle2Touchable.isActive;
		}
		set {
			centerHandleTouchable.isActive = value;
            handle1Touchable.isActive = value;
            handle2Touchable.isActive = value;
		}
	}
    public MeasureViewModel viewModel { get; private set; }

    public void SetViewModel(MeasureViewModel viewModel) {
        SetViewModelInterface(viewModel);
        this.viewModel = viewModel;
    }

    public override void Init(PlanView planView) {
        base.Init(planView);
        CreateMeasurements(transform);
        CreateHandles(transform);
        ShowMeasurements(true);
        InitSelection();
    }

    private void InitSelection() {
        if (selectable==null) {
            var selectable = gameObject.AddComponent<Selectable>();
            selectable.target = this;
        }
    }

    protected override void UpdateView() {
        UpdateMeasure();
        base.UpdateView();
    }

    private void CreateMeasurements(Transform parent = null) {
        // The label and its event subscriptions are created only once, but every call re-parents
        // the label.
        if (measurement == null) {
			measurement = Instantiate<Measurement>(Resources.Load<Measurement>(Measurement.MEASUREMENT_PREFAB_PATH));
            changed += UpdateMeasure;
			removed += RemoveMeasure;
            measurement.Init();
            // The offset is set and side lines, arrows and the character limit are turned off on
            // the label.
            measurement.customOffset = 5;
            measurement.showSideLines = false;
            measurement.showArrows = false;
            measurement.ignoreMaxCharCount = true;
        }
        measurement.transform.SetParent(parent, false);
    }

    private void CreateHandles(Transform parent = null) {
        centerHandle = Instantiate<MeasureView2dCenterHandle>(Resources.Load<MeasureView2dCenterHandle>("Prefabs/MeasureView2dCenterHandle"));
        centerHandle.viewModel = viewModel;
        centerHandle.transform.SetParent(parent, false);
        centerHandleTouchable = centerHandle.GetComponent<UnityEngine.UI.Touchable>();
        handle1 = Instantiate<MeasureView2dHandle>(Resources.Load<MeasureView2dHandle>("Prefabs/MeasureView2dHandle"));
        // The index tells each end handle whether it edits point1 or point2.
        handle1.index = 1;
        handle1.viewModel = viewModel;
        handle1.transform.SetParent(parent, false);
        handle1Touchable = handle1.GetComponent<UnityEngine.UI.Touchable>();
        handle2 = Instantiate<MeasureView2dHandle>(Resources.Load<MeasureView2dHandle>("Prefabs/MeasureView2dHandle"));
        handle2.index = 2;
        handle2.viewModel = viewModel;
        handle2.transform.SetParent(parent, false);
        handle2Touchable = handle2.GetComponent<UnityEngine.UI.Touchable>();
    }

    public void ShowMeasurements(bool showMeasurements) {     
       // Nothing happens before CreateMeasurements has run; otherwise the label is toggled and
       // everything is re-placed.
       if (measurement!=null) {
            measurement.ShowMeasurementsChanged(showMeasurements);
            UpdateMeasure();
        }
    }

    private void UpdateMeasure() {
        measurement.startPoint = viewModel.point1.V2toV3();
        measurement.endPoint = viewModel.point2.V2toV3();
        measurement.UpdateMeasurements();

        // Both end handles get the same rotation about Z from the point1-to-point2 angle, so they
        // line up with the measured segment.
        float angle = LinearAlgebraUtils.FullAngle(viewModel.point1, viewModel.point2);
        handle1.transform.localEulerAngles = new Vector3(0, 0, angle);
        handle1.point = viewModel.point1.V2toV3();
        handle2.transform.localEulerAngles = new Vector3(0, 0, angle);
        handle2.point = viewModel.point2.V2toV3();
        centerHandle.point1 = viewModel.point1.V2toV3();
        centerHandle.point2 = viewModel.point2.V2toV3();
    }

	private void RemoveMeasure() {
        // The handles and the label are removed through their own OnRemove, because they are
        // separate instantiated objects.
        handle1.OnRemove();
        handle2.OnRemove();
        centerHandle.OnRemove();
        measurement.OnRemove();
    }

	public void OnPointerClick(PointerEventData eventData) {
		SelectionManager.RequestSelection(selectable);
	}

    /// <summary>
    /// The icon menu is placed at the label's anchored position.
    /// </summary>
    public Vector2? objectIconsPosition { get { return (measurement.transform as RectTransform).anchoredPosition; } }

    public ObjectIconsMenu.ObjectIconFeature GetFeatures() {
        return ObjectIconsMenu.ObjectIconFeature.Delete;
    }

    public override void RequestInspector() {
        viewModel.RequestInspector();
    }
}


} // namespace Zenderia
