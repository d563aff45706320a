using System.Collections;
using System.Globalization;
using System.Linq;
using DownLord;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenderia;
using Zenderia.Configurator;
using static HostFixture;

/// <summary>Issue 10: the app state, views, selection, isolation, camera, viewport and planner settings.</summary>
[Collection("Host")]
public class AppTests
{
    /// <summary>
    /// The fixture is shared by every test in the Host collection, so each test that opens a view
    /// ends with set_view 0.
    /// </summary>
    readonly HostFixture host;

    public AppTests(HostFixture host) { this.host = host; }

    /// <summary>The Plan view with the core's sample plan, in the top view.</summary>
    void LoadPlan()
    {
        // Clear first: set_view 1 on an open Plan view keeps that view (see SwitchViews), so the
        // plan would not start fresh.
        host.Run("set_view 0");
        host.Run("set_view 1");
        // -1 names no configuration to isolate, so the plan opens with isolation off.
        host.Run("set_plan_xml @plan.xml -1 1");
        host.Run("frames 5");
    }

    /// <summary>A left-button drag from one pixel to another over a few frames.</summary>
    void Drag(float x0, float y0, float x1, float y1)
    {
        host.Run($"mouse {x0} {y0} down");
        // Four moves at quarter steps. For example, 600 to 700 passes 625, 650, 675 and then 700.
        for (int i = 1; i <= 4; i++) host.Run($"mouse {x0 + (x1 - x0) * i / 4} {y0 + (y1 - y0) * i / 4} move");
        host.Run($"mouse {x1} {y1} up");
    }

    /// <summary>get_world_position_3d's printed answer, in mm.</summary>
    Vector3 World(float x, float y)
    {
        // Invariant culture so that 0.5 is sent as "0.5" and not "0,5" under a comma-decimal
        // culture.
        var s = host.Run(string.Format(CultureInfo.InvariantCulture, "get_world_position_3d {0} {1}", x, y));
        // Takes the numbers between "-> (" and ")". For example, "-> (1500, 2500, 0)" gives (1500,
        // 2500, 0).
        var v = s.Substring(s.IndexOf("-> (") + 4).Split(')')[0].Split(", ").Select(f => float.Parse(f, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    float Zoom()
    {
        var s = host.Run("get_zoom_level");
        return float.Parse(s.Substring(s.IndexOf("-> ") + 3).Trim(), CultureInfo.InvariantCulture);
    }

    [Fact]
    public void Start()
    {
        var settings = MainController.settings;
        Assert.Contains($"initUnityInterfaceCallbacks({settings.libraryHashCodeInterface})", host.BootOutput);
        Assert.Contains($"initUnityConfiguratorInterfaceCallbacks({settings.libraryHashCode})", host.BootOutput);
        Assert.Contains($"initUnityPlannerInterfaceCallbacks({settings.libraryHashCode})", host.BootOutput);
        Assert.Contains("setViewSnapDist(30)", host.BootOutput);
        Assert.Contains("onUnityZenderiaMainLoaded(\"12\")", host.BootOutput);
    }

    [Fact]
    public void SwitchViews()
    {
        host.Run("set_view 1");
        var plan = HostFixture.Find<PlanMain>();
        Assert.NotNull(plan);
        // Asking again for the open view prints nothing and keeps the same PlanMain.
        Assert.Equal("", host.Run("set_view 1").Trim());
        Assert.Same(plan, HostFixture.Find<PlanMain>());
        host.Run("set_view 2");
        Assert.NotNull(HostFixture.Find<ARWikitudeMain>());
        Assert.Null(HostFixture.Find<PlanMain>());
        host.Run("set_view 3");
        Assert.NotNull(HostFixture.Find<PlanObjectMain>());
        Assert.Null(HostFixture.Find<ARWikitudeMain>());
        Assert.Contains("onUnityCleared()", host.Run("set_view 0"));
        Assert.Null(HostFixture.Find<AppMain>());
        // Clearing reports onUnityCleared even when nothing is open.
        Assert.Contains("onUnityCleared()", host.Run("set_view 0"));
    }

    [Fact]
    public void ClearContentRemovesThePlan()
    {
        LoadPlan();
        Assert.NotEmpty(All<WallView2d>());
        // Read before clearing, because the views are gone afterwards.
        var sideboard = All<ObjectView>().Single(v => v.viewModel.isConfigurable).viewModel.configurationId;
        Assert.Contains("clearPlan()", host.Run("clear_content"));
        Assert.Contains("SelectObject not found!", host.Run("select_object " + sideboard));
        Assert.Empty(All<WallView2d>());
        Assert.Empty(All<ObjectView>());
        Assert.Empty(All<PlanView>());
        Assert.NotNull(HostFixture.Find<PlanMain>());
        // A second clear with no plan left sends no clearPlan.
        Assert.DoesNotContain("clearPlan()", host.Run("clear_content"));
        host.Run("set_view 0");
    }

    [Fact]
    public void MemoryWarningAndTheObjectThatFailed()
    {
        // An item the catalog does not know, and a text far off so that the pop-up leaves the item free.
        host.Run("set_view 1");
        host.Run("set_plan_xml \"<plan><object id='1' item='none:missing' x='0' y='0' w='500' d='500' h='900'/><text id='2' x='4000' y='2000'>far</text></plan>\" -1 1");
        host.Run("frames 5");
        var missing = All<ObjectView>().Single(v => v.viewModel.id == "none:missing");
        Assert.True(missing.loadingErrorOccured);
        var at = Camera.main.WorldToScreenPoint(missing.transform.position);
        string Tap()
        {
            host.Run($"mouse {at.x} {at.y} down");
            host.Run($"mouse {at.x} {at.y} up");
            // Null when no pop-up is up.
            return HostFixture.Find<PopUp>()?.GetComponentInChildren<Text>().text;
        }
        Assert.Equal("The object could not be loaded.", Tap());
        // Its close button takes it off the screen; the next message brings it back.
        var popUp = (RectTransform)HostFixture.Find<PopUp>().transform;
        var close = popUp.Find("Close").position;
        host.Run($"mouse {close.x} {close.y} down");
        host.Run($"mouse {close.x} {close.y} up");
        // Closing moves the pop-up past the right edge rather than destroying it; the same
        // instance is shown again below.
        Assert.True(popUp.position.x - popUp.rect.width / 2 > Screen.width);

        Assert.Contains("ApplicationDidReceiveMemoryWarning", host.Run("application_did_receive_memory_warning_wrapper"));
        Assert.True(MainController.memoryShortage);
        Assert.True(DownloadManager.Instance.memoryShortage);
        Assert.Equal("The device is running low on memory. Some objects may not be shown.", Tap());
        Assert.InRange(popUp.position.x, 0, Screen.width);
        // Images asked for now are not all loaded, but each gets its answer, also when asked for again: shown or missing.
        foreach (var _ in new[] { 1, 2 })
        {
            host.Run("set_plan_xml \"<plan><image url='file://{DATA}/images/./sketch.png' h='1000'/><image url='file://{DATA}/textures/./walnut.png' h='1000'/></plan>\" -1 1");
            host.Run("frames 20");
            // Each image counts once it has either loaded or shows a MissingObject.
            Assert.Equal(2, All<ImageView>().Count(v => v.viewModel.isLoaded || v.GetComponentInChildren<MissingObject>() != null));
        }

        host.Run("revoke_memory_warning_wrapper");
        Assert.False(MainController.memoryShortage);
        Assert.False(DownloadManager.Instance.memoryShortage);
        Assert.Null(HostFixture.Find<PopUp>());
        host.Run("set_view 0");
    }

    [Fact]
    public void SelectFromTheHost()
    {
        LoadPlan();
        var sideboard = All<ObjectView>().Single(v => v.viewModel.isConfigurable);
        host.Run("select_object " + sideboard.viewModel.configurationId);
        Assert.Same(sideboard, SelectionManager.selected.target);
        host.Run("select_text_element 40");
        var text = Assert.IsType<TextView2d>(SelectionManager.selected.target);
        // A failed select keeps the current selection.
        Assert.Contains("SelectObject not found!", host.Run("select_object 999"));
        Assert.Same(text, SelectionManager.selected.target);
        host.Run("clear_selection");
        Assert.Null(SelectionManager.selected);
        host.Run("set_view 0");
    }

    [Fact]
    public void IsolateAPlanObject()
    {
        LoadPlan();
        // Id 40 is the text that select_text_element uses, so it cannot be isolated.
        Assert.Contains("can not cast object", host.Run("isolate_object 40 1"));
        Assert.Contains("get_is_isolation_mode -> false", host.Run("get_is_isolation_mode"));
        host.Run("isolate_object 33 1");
        host.Run("frames 20");
        Assert.Contains("get_is_isolation_mode -> true", host.Run("get_is_isolation_mode"));
        Assert.Equal(new[] { "" }, All<ObjectView>().Where(v => v.visible).Select(v => v.viewModel.id));
        Assert.All(All<WallView2d>(), w => Assert.False(w.visible));
        Assert.Contains("endInteraction()", host.Run("quit_isolation"));
        Assert.Contains("get_is_isolation_mode -> false", host.Run("get_is_isolation_mode"));
        Assert.All(All<ObjectView>(), v => Assert.True(v.visible));
        // Leaving isolation twice sends endInteraction only once.
        Assert.DoesNotContain("endInteraction()", host.Run("quit_isolation"));
        // Clearing leaves isolation, and the next plan builds its objects; set_plan_xml isolates its object to
        // configure (the core numbers configured objects on, so the reloaded sideboard is id + 1).
        int id = All<ObjectView>().Single(v => v.viewModel.isConfigurable).viewModel.configurationId;
        host.Run("isolate_object 33 1");
        host.Run("clear_content");
        Assert.Contains("get_is_isolation_mode -> false", host.Run("get_is_isolation_mode"));
        Assert.Contains("requestPlanObjectConstruction(", host.Run($"set_plan_xml @plan.xml {id + 1} 1"));
        Assert.Contains("get_is_isolation_mode -> true", host.Run("get_is_isolation_mode"));

        // Isolation survives set_plan_object.
        host.Run("set_plan_object 1 1");
        Assert.Contains("get_is_isolation_mode -> true", host.Run("get_is_isolation_mode"));
        host.Run("set_view 0");
    }

    [Fact]
    public void ConfiguredObjectsAddedInIsolation()
    {
        LoadPlan();
        host.Run("isolate_object 33 1");
        // They get no view until isolation ends; their configurations load, fail and update meanwhile.
        var shelf = Zenderia.Planner.PlannerInterface.AddPlanObjectConfiguration("shelf");
        var unknown = Zenderia.Planner.PlannerInterface.AddPlanObjectConfiguration("nothing");
        // While isolated, neither configuration gets a view, including the one that fails to load.
        Assert.False(shelf.viewCreated || unknown.viewCreated);
        host.Run($"plan_object_configuration_updated {shelf.configurationId}");
        // Leaving isolation builds the views and asks for construction of the updated shelf.
        Assert.Contains($"requestPlanObjectConstruction({shelf.configurationId})", host.Run("quit_isolation"));
        Assert.True(shelf.viewCreated && unknown.viewCreated);
        host.Run("set_view 0");
    }

    [Fact]
    public void CameraModesZoomAndGestures()
    {
        LoadPlan();
        var main = MainCamera.Instance;
        var camera = Camera.main.transform;
        Assert.IsType<OrthoBoundsCameraController>(main.currentController);
        Assert.Equal(ViewMode.TopOrthogonal, Context.active.viewMode);

        // Top view: a drag pans the content with the pointer; zoom and fit.
        var start = camera.position;
        // The orthographic size is half the view height, spread over Screen.height pixels. Size 5
        // on 1000 pixels gives 0.01 per pixel, so a 100-pixel drag moves the camera by 1.
        float metresPerPixel = 2 * Camera.main.orthographicSize / Screen.height;
        Drag(600, 300, 700, 300);
        host.Run("frames 30");
        // The camera moves against the drag so that the content follows the pointer; compared to 2
        // decimals.
        Assert.Equal(start.x - 100 * metresPerPixel, camera.position.x, 2);
        host.Run("set_zoom_level 0.2");
        Assert.Equal(0.2f, Zoom());
        host.Run("fit_to_screen");
        host.Run("frames 30");
        // Fitting brings the camera back to where the plan opened it.
        Near(start, camera.position);

        // Orbit: the 3D views replace the 2D ones; a drag turns the camera.
        host.Run("set_camera_mode_orbit");
        Assert.IsType<OrbitBoundsCameraController>(main.currentController);
        Assert.Equal(ViewMode.FreePerspective, Context.active.viewMode);
        host.Run("frames 30");
        Assert.False(Camera.main.orthographic);
        Assert.Empty(All<WallView2d>());
        Assert.All(All<WallView>(), w => Assert.True(w.visible));
        float yaw = camera.eulerAngles.y;
        Drag(600, 300, 700, 300);
        host.Run("frames 10");
        // The yaw must differ after rounding to one decimal.
        Assert.NotEqual(yaw, camera.eulerAngles.y, 1);
        // Two fingers spreading zoom in.
        foreach (var t in new[] { "0 600 360 down", "1 680 360 down", "0 560 360 move", "1 720 360 move", "0 560 360 up", "1 720 360 up" })
            host.Run("touch " + t);
        Assert.True(Zoom() > 0.6f);

        // Back to the top view: the 2D views come back when the tween ends.
        host.Run("set_camera_mode_ortho");
        // Read before any frame runs: the mode changes only when the tween ends.
        Assert.Equal(ViewMode.FreePerspective, Context.active.viewMode);
        host.Run("frames 30");
        Assert.Equal(ViewMode.TopOrthogonal, Context.active.viewMode);
        Assert.True(Camera.main.orthographic);
        Assert.Equal(7, All<WallView2d>().Length);
        Assert.All(All<WallView>(), w => Assert.False(w.visible));
        host.Run("set_view 0");
    }

    [Fact]
    public void ViewportAndFloorPositions()
    {
        LoadPlan();
        var chair = All<ObjectView>().First(v => v.viewModel.id == "zenderia_white:chair").transform.position;
        // Viewport coordinates run from 0 to 1, the range get_world_position_3d takes.
        var p = Camera.main.WorldToViewportPoint(chair);
        Near(new Vector3(1500, 2500, 0), World(p.x, p.y), 1);

        var centre = World(0.5f, 0.5f);
        host.Run("set_viewport 0.2 1 0.8 0");
        host.Run("frames 2");
        // After the viewport change, the old centre point reads at (0.6, 0.4).
        Near(centre, World(0.6f, 0.4f), 1);
        host.Run("reset_viewport");
        host.Run("frames 2");
        Near(centre, World(0.5f, 0.5f), 1);

        host.Run("set_view 0");
        // With no view open, the answer is nan.
        Assert.Contains("nan", host.Run("get_world_position_3d 0.5 0.5"));
    }

    [Fact]
    public void PlannerSettingsFromTheCore()
    {
        LoadPlan();
        // The single measure is left out so that only the seven wall labels are counted.
        var measure = All<MeasureView2d>().Single().measurement;
        string[] WallLabels() => All<Measurement>().Where(m => m != measure).Select(m => m.GetComponentInChildren<Text>().text).ToArray();
        string[] AreaLabels() => All<FloorView2d>().Select(f => f.GetComponent<Text>().text).ToArray();
        Assert.Equal(7, WallLabels().Length);

        host.Run("set_planner_settings_unit 1");
        // Unit 1 shows lengths as feet and inches, such as 26' 3", and areas in ft².
        Assert.All(WallLabels(), l => Assert.Matches("^\\d+' \\d+\"$", l));
        Assert.All(AreaLabels(), l => Assert.EndsWith(" ft²", l));
        Assert.Equal("26' 3\"", measure.GetComponentInChildren<Text>().text);

        host.Run("set_show_measurements 0");
        Assert.Empty(WallLabels());
        host.Run("set_show_room_area 0");
        Assert.Empty(AreaLabels());
        host.Run("set_show_measurements 1");
        host.Run("set_show_room_area 1");
        Assert.Equal(7, WallLabels().Length);
        Assert.Equal(2, AreaLabels().Length);

        // The level numbers 1, 2 and 3 map to Error, Warning and Log.
        Assert.Contains("[Error] PlannerKernel: bad", host.Run("native_log bad 1"));
        Assert.Contains("[Warning] PlannerKernel: odd", host.Run("native_log odd 2"));
        Assert.Contains("[Log] PlannerKernel: fine", host.Run("native_log fine 3"));
        host.Run("set_view 0");
    }

    [Fact]
    public void HostEntries()
    {
        // vSyncCount 0 is needed for Unity to honour targetFrameRate.
        host.Run("LimitFramerate");
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Contains("[Warning] OnCameraPermissionGranted True", host.Run("send MainController OnCameraPermissionGranted 1"));
        // With no argument, the permission reads as False.
        Assert.Contains("[Warning] OnCameraPermissionGranted False", host.Run("send MainController OnCameraPermissionGranted"));
    }

    [Fact]
    public void CoroutineSchedulerRunsItsTasks()
    {
        int steps = 0;
        // Two steps around one yield, so both frames must run for steps to reach 2.
        IEnumerator Task() { steps++; yield return null; steps++; }
        CoroutineScheduler.Instance.StartCoroutine(Task());
        host.Run("frames 20");
        Assert.Equal(2, steps);
        Assert.False(CoroutineScheduler.Instance.busy);
    }
}
