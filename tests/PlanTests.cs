using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenderia;
using Zenderia.Planner;
using static HostFixture;

/// <summary>Issue 11, jobs 1-8: show the core's sample plan (data/plan.xml) and edit it with the user's gestures.</summary>
[Collection("Host")]
public class PlanTests
{
    readonly HostFixture host;

    public PlanTests(HostFixture host) { this.host = host; }

    /// <summary>From no view, the Plan view with this plan.</summary>
    string Load(string plan = "@plan.xml")
    {
        host.Run("set_view 0");
        host.Run("set_view 1");
        return host.Run($"set_plan_xml {plan} -1 1") + host.Run("frames 20");
    }

    /// <summary>A plan in the core's XML as one command word.</summary>
    static string Plan(string body) => $"\"<plan unit='2'>{body}</plan>\"";

    /// <summary>The screen point of a model point (mm on the ground).</summary>
    static Vector2 At(float x, float y) => MainCamera.Instance.camera.WorldToScreenPoint(new Vector3(x / 1000, 0, y / 1000));

    string Tap(Vector2 p, int frames = 2) => host.Run($"mouse {p.x} {p.y} down") + host.Run($"mouse {p.x} {p.y} up") + host.Run($"frames {frames}");

    /// <summary>Presses at a, moves past the drag threshold, then to b in four steps, and releases.</summary>
    string Drag(Vector2 a, Vector2 b)
    {
        var o = host.Run($"mouse {a.x} {a.y} down") + host.Run($"mouse {a.x + 1} {a.y + 11} move");
        for (int i = 1; i <= 4; i++) { var p = Vector2.Lerp(a, b, i / 4f); o += host.Run($"mouse {p.x} {p.y} move"); }
        return o + host.Run($"mouse {b.x} {b.y} up") + host.Run("frames 2");
    }

    /// <summary>
    /// Where the drag's last move put the element in the core (mm), asserting it is near the expected point (the
    /// drag threshold's few pixels apart) and that the drag's end then ended the interaction.
    /// </summary>
    static Vector2 DragEnd(string output, int id, float x, float y)
    {
        var line = output.Split('\n').Last(l => l.StartsWith($"setPlanElementPosition({id}, "));
        var v = line.Substring(line.IndexOf(", (") + 3).TrimEnd(')').Split(", ").Select(t => float.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        Assert.InRange(Vector2.Distance(new Vector2(v[0], v[1]), new Vector2(x, y)), 0, 150);
        Assert.Contains("endInteraction()", output.Substring(output.LastIndexOf(line)));
        return new Vector2(v[0], v[1]) / 1000;
    }

    static object Selected => SelectionManager.somethingSelected ? SelectionManager.selected.target : null;

    /// <summary>The plan object of this catalog item ("chair", "door", "window"), or the configured one for null.</summary>
    static ObjectView PlanObject(string item) => All<ObjectView>().First(v => item == null ? v.GetComponent<ObjectViewConfigurable>() : v.viewModel.id == "zenderia_white:" + item);

    static RectTransform Menu => (RectTransform)Object.FindObjectOfType<ObjectIconsMenu>()?.transform;

    [Fact]
    public void ShowPlan()
    {
        var output = Load();
        foreach (var line in new[] { "requestWallMesh2d(16)", "requestFloorMesh2d(21)", "onUnityZenderiaPlanLoaded()" })
            Assert.Contains(line, output);
        Assert.DoesNotContain("[Error]", output);
        var walls = All<WallView2d>();
        Assert.Equal(7, walls.Length);
        Assert.All(walls, w => Assert.True(w.GetComponent<MeshFilter>().mesh.vertexCount > 0 && w.GetComponent<MeshCollider>().sharedMesh != null));
        Assert.Equal(6, All<NodeView>().Length);
        Assert.Equal(new[] { "12.00 m²", "20.00 m²" }, All<FloorView2d>().Select(f => f.GetComponent<Text>().text).OrderBy(t => t));
        Assert.Equal("Living room", All<TextView2d>().Single().GetComponent<InputField>().text);
        Assert.Equal("800.0 cm", All<MeasureView2d>().Single().GetComponentInChildren<Text>().text);
        Near(new Vector3(4, -0.05f, -2.5f), All<ImageView>().Single().transform.position);
        Assert.NotNull(PlanObject("chair").GetComponentsInChildren<SpriteRenderer>().Single(r => r.name == "view2d").sprite);
        Assert.NotNull(PlanObject("door").GetComponent<ObjectView2dWallSection>());
        var sideboard = PlanObject(null).GetComponentsInChildren<MaterialGroup>().Select(g => g.GetComponent<Renderer>().sharedMaterial).ToArray();
        Assert.Equal(new[] { "anthracite", "oak", "white" }, sideboard.Select(m => m.name).OrderBy(n => n));
        Assert.NotNull(sideboard.Single(m => m.name == "oak").mainTexture);
        // The camera frames the bounds: the plan's corners and the image are on screen.
        foreach (var p in new[] { At(0, 0), At(8000, 4000), At(4000, -3250) })
            Assert.True(p.x > -1 && p.x < Screen.width + 1 && p.y > -1 && p.y < Screen.height + 1, p.ToString());

        // In 3D the walls, the ceilings and the furniture's models are built too.
        Assert.DoesNotContain("[E", host.Run("set_camera_mode_orbit") + host.Run("frames 30"));
        Assert.Equal(7, All<WallView>().Count(w => w.GetComponent<MeshFilter>().mesh.vertexCount > 0));
        Assert.Equal(2, All<CeilingView>().Length);
        // The core sends floor 20 a triangle: its ceiling takes the fewer vertices too.
        Assert.DoesNotContain("[E", host.Run("update_mesh_2d 20 \"0 0 4000 0 0 3000\" \"0 1 2\""));
        Assert.Contains(All<CeilingView>(), c => c.GetComponent<MeshFilter>().mesh.vertexCount == 3);
        Assert.NotNull(PlanObject("chair").transform.Find("chair(Clone)"));
        host.Run("set_camera_mode_ortho");
        host.Run("frames 30");

        // A second plan replaces the first, even while the first one's image still loads; an empty one shows nothing.
        output = host.Run($"set_plan_xml {Plan("<image url='file://{DATA}/images/../images/sketch.png' h='1000'/>")} -1 1")
            + host.Run($"set_plan_xml {Plan("<node id='1' x='0' y='0'/><node id='2' x='3000' y='0'/><wall from='1' to='2'/>")} -1 1") + host.Run("frames 20");
        Assert.Contains("clearPlan()", output);
        Assert.DoesNotContain("setImageSize", output);
        Assert.Single(All<WallView2d>());
        Assert.Empty(All<ObjectView>());
        output = host.Run($"set_plan_xml {Plan("")} -1 1") + host.Run("frames 5");
        Assert.DoesNotContain("[E", output);
        Assert.Empty(All<WallView2d>());
        Assert.Empty(All<NodeView>());
        // The replaced plans' measure makes no view on a later switch to 3D and back.
        Assert.DoesNotContain("[E", host.Run("set_camera_mode_orbit") + host.Run("frames 30") + host.Run("set_camera_mode_ortho") + host.Run("frames 30"));
        host.Run("set_view 0");
    }

    [Fact]
    public void ImageThatFailsToLoadShowsTheMissingBox()
    {
        // Also the second time, when its download has failed before.
        foreach (var _ in new[] { 1, 2 })
        {
            Load(Plan("<image url='file:///nothing.png' h='1000'/>"));
            Assert.NotNull(All<ImageView>().Single().GetComponentInChildren<MissingObject>());
        }
        host.Run("set_view 0");
    }

    [Fact]
    public void ImageDownloadClearedWhileLoadingTakesNothing()
    {
        // Two images asked for at once load in the same frame; the first one's answer clears the downloads (as leaving
        // a view under memory shortage does) while the second is under way: that one is not loaded after all.
        var first = new ImageAsset();
        var second = new ImageAsset();
        first.onImageLoaded += (a, ok) => DownLord.DownloadManager.Instance.Clear();
        var data = System.IO.Path.Combine(System.AppContext.BaseDirectory, "ZenderiaCoreJNI-data");
        first.Load($"file://{data}/images/./chair_top.png");
        second.Load($"file://{data}/textures/./oak.png");
        host.Run("frames 20");
        Assert.Null(second.loadedSprite);
    }

    [Fact]
    public void StayInSyncWithCore()
    {
        Load();
        var floor = All<FloorView2d>().Single(f => f.GetComponent<Text>().text == "20.00 m²").GetComponent<Text>();
        var wall = All<WallView2d>().Single(w => w.transform.position == new Vector3(2.5f, 2.5f, 0)).GetComponent<MeshFilter>();
        float length = wall.mesh.bounds.size.x;
        var door = PlanObject("door").transform;
        // The core moves node 2 (5000, 0) to (6000, 0): the walls' meshes are rebuilt, the floor grows, the door stays in its wall.
        var node = All<NodeView>().Single(n => n.transform.position == new Vector3(5, 0, 0));
        PlannerInterface.setPlanElementPosition(((PlanElementViewModel)node.viewModel).nativeReference, new Vector3(6000, 0, 0));
        var output = host.Take() + host.Run("frames 2");
        Assert.Contains("requestWallMesh2d(10)", output);
        Near(new Vector3(6, 0, 0), node.transform.position);
        Assert.Equal(length + 1, wall.mesh.bounds.size.x, 2);
        Assert.Equal("22.00 m²", floor.text);
        Near(new Vector3(5.515f, 0, 1.94f), door.position);

        host.Run("plan_bounds_changed plan 0 0 0 20000 10000 2500");
        host.Run("frames 30");
        Assert.InRange(At(20000, 10000).x, 0, Screen.width + 1);
        // The core removes the text.
        PlannerInterface.removeElement(((PlanElementViewModel)All<TextView2d>().Single().viewModel).nativeReference);
        Assert.Contains("removeElement(40)", host.Take() + host.Run("frames 1"));
        Assert.Empty(All<TextView2d>());
        // A chair added at a view position (m) lies there in the core (mm).
        var added = PlannerInterface.AddPlanObject(new ItemParameter("zenderia_white:chair", new Vector3(0.5f, 0.9f, 0.5f)), new Vector3(1, 0, 2));
        Near(new Vector3(1, 0, 2), added.position);
        host.Run("set_view 0");
    }

    [Fact]
    public void SelectByTap()
    {
        Load();
        Tap(At(1000, 50));
        var wall = Assert.IsType<WallView2d>(Selected);
        Assert.Equal(new Color(0.7f, 0.7f, 0.7f), wall.GetComponent<Renderer>().sharedMaterial.color);
        var menu = Menu;
        Near(At(1000, 50), menu.anchoredPosition);

        Tap(At(2000, 1000));
        var floor = Assert.IsType<FloorView>(Selected);
        Assert.True(floor.transform.GetChild(0).gameObject.activeSelf);
        Tap(At(5000, 4000), 20);
        Assert.IsType<NodeView>(Selected);
        Tap(At(2500, 2000));
        Assert.True(Assert.IsType<TextView2d>(Selected).GetComponent<InputField>().isFocused);
        Tap(At(4000, -2500));
        Assert.IsType<ImageView>(Selected);
        Near(At(4000, -2500), menu.anchoredPosition);

        Tap(At(1500, 2500));
        var chair = Assert.IsType<ObjectView>(Selected);
        var gizmo = Object.FindObjectOfType<PlanObjectGizmo>();
        Near(chair.transform.position, gizmo.transform.position);
        Assert.Equal(new[] { "Delete", "Duplicate", "Flip", "Info" }, menu.Cast<Transform>().Where(b => b.gameObject.activeSelf).Select(b => b.name).OrderBy(n => n));

        // A tap on the ground outside the rooms clears the selection.
        Assert.Contains("clearSelection()", Tap(At(9500, 2000)));
        Assert.Null(Selected);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Null(Object.FindObjectOfType<PlanObjectGizmo>());

        // In 3D, a double tap on the ground frames the plan again after the camera was turned.
        host.Run("set_camera_mode_orbit");
        host.Run("frames 60");
        var framed = MainCamera.Instance.transform.position;
        Drag(At(9000, 2000), At(9000, 2000) + new Vector2(-200, 0));
        host.Run("frames 30");
        Assert.NotEqual(framed, MainCamera.Instance.transform.position);
        var p = At(12000, -3000);
        host.Run($"mouse {p.x} {p.y} down");
        host.Run($"mouse {p.x} {p.y} up");
        Tap(p, 30);
        Near(framed, MainCamera.Instance.transform.position);
        host.Run("set_view 0");
    }

    [Fact]
    public void MoveByDragging()
    {
        Load();
        var chair = PlanObject("chair").transform;
        var p = DragEnd(Drag(At(1500, 2500), At(2500, 3000)), 32, 2500, 3000);
        Near(new Vector3(p.x, 0, p.y), chair.position);
        // A second finger turns the piece around the first.
        var a = At(2500, 3000);
        var output = host.Run($"touch 0 {a.x} {a.y} down") + host.Run($"touch 0 {a.x + 20} {a.y} move") + host.Run($"touch 1 {a.x + 100} {a.y} down")
            + host.Run($"touch 1 {a.x + 20} {a.y + 80} move") + host.Run($"touch 1 {a.x + 20} {a.y + 80} up") + host.Run($"touch 0 {a.x + 20} {a.y} up") + host.Run("frames 2");
        Assert.Contains("setPlanObjectRotation(32, 1.5708)", output);
        Assert.Contains("endInteraction()", output);
        Assert.Equal(270, chair.eulerAngles.y, 1);

        p = DragEnd(Drag(At(2500, 2000), At(3000, 1000)), 40, 3000, 1000);
        Near(At(p.x * 1000, p.y * 1000), ((RectTransform)All<TextView2d>().Single().transform).anchoredPosition);
        p = DragEnd(Drag(At(4000, -2500), At(3000, -2000)), 60, 3000, 2000);
        Near(new Vector3(p.x, -0.05f, -p.y), All<ImageView>().Single().transform.position);
        // Wall 10, grabbed 1500 mm left of its centre, keeps that offset.
        DragEnd(Drag(At(1000, 0), At(2500, -500)), 10, 4000, -500);
        // Double taps on the ground begin a wall drawing and cancel it; the nodes take drags again after it.
        var g = At(9500, 2000);
        Assert.Contains("cancelDrawing()", Tap(g, 1) + Tap(g, 20) + Tap(g, 1) + Tap(g));
        p = DragEnd(Drag(At(8000, 0), At(8500, 0)), 5, 8500, 0);
        Near(new Vector3(p.x, 0, p.y), All<NodeView>().Single(n => n.transform.position.x > 8.2f).transform.position);
        host.Run("set_view 0");
    }

    [Fact]
    public void TurnAndSizeWithGizmo()
    {
        Load();
        Tap(At(1500, 2500));
        var chair = PlanObject("chair");
        var gizmo = Object.FindObjectOfType<PlanObjectGizmo>().transform;
        Vector2 Handle(string path) => MainCamera.Instance.camera.WorldToScreenPoint(gizmo.Find(path).position);
        // The right handle (Left anchor, 7) widens the chair, its left side staying put.
        var left = chair.transform.TransformPoint(new Vector3(-0.25f, 0, 0));
        var output = Drag(Handle("Scalers/Left"), Handle("Scalers/Left") + new Vector2(40, 0));
        Assert.Matches(@"setPlanObjectSize\(32, \((\d+)\.?\d*, 500, 900\), 7\)", output);
        Assert.EndsWith("endInteraction()", output.Trim());
        Assert.Equal(0.9f, chair.viewModel.dimensions.x, 1);
        Near(left, chair.transform.TransformPoint(new Vector3(-chair.viewModel.dimensions.x / 2, 0, 0)));

        output = Drag(Handle("Rotators/Rotator"), Handle("Rotators/Rotator") + new Vector2(-60, 60));
        Assert.Contains("setPlanObjectRotation(32, ", output);
        Assert.EndsWith("endInteraction()", output.Trim());
        Assert.NotEqual(0, chair.transform.eulerAngles.y);
        Near(chair.transform.position, gizmo.position);

        // Dragging the selected chair places the gizmo on it again; once on the sideboard, the chair's removal leaves it there.
        Vector2 c = MainCamera.Instance.camera.WorldToScreenPoint(chair.transform.position);
        Drag(c, c + new Vector2(20, 0));
        Tap(At(6500, 3700));
        PlannerInterface.removeElement(((PlanElementViewModel)chair.viewModel).nativeReference);
        host.Run("frames 1");
        Assert.True(gizmo.gameObject.activeSelf);
        Near(PlanObject(null).transform.position, gizmo.position);

        host.Run("set_view 0");
    }

    [Fact]
    public void IconMenu()
    {
        Load();
        Tap(At(1500, 2500));
        var menu = Menu;
        string Press(string button)
        {
            var p = menu.Find(button).position;
            return Tap(new Vector2(p.x, p.y));
        }
        Assert.Contains("requestInspector(32)", Press("Info"));
        Assert.Contains("duplicatePlanObject(32, 1)", Press("Duplicate"));
        Assert.Equal(2, All<ObjectView>().Count(v => v.viewModel.id == "zenderia_white:chair"));
        var chair = PlanObject("chair");
        Assert.Contains("setPlanObjectFlipX(32, true)", Press("Flip"));
        Assert.Contains("setPlanObjectFlipY(32, true)", Press("Flip"));
        Assert.Contains("removeElement(32)", Press("Delete"));
        Assert.False(chair);
        Assert.False(menu.gameObject.activeSelf);
        Tap(At(1000, 50));
        Assert.Contains("requestInspector(10)", Press("Info"));
        var wall = (PlanElementViewModel)((WallView2d)Selected).viewModel;

        // Configure isolates the configured sideboard.
        Tap(At(6500, 3700));
        Assert.Equal(new[] { "Configure", "Delete", "Duplicate" }, menu.Cast<Transform>().Where(b => b.gameObject.activeSelf).Select(b => b.name).OrderBy(n => n));
        // The wall selected before no longer hides the sideboard's menu when the core removes it.
        PlannerInterface.removeElement(wall.nativeReference);
        host.Run("frames 1");
        Assert.True(menu.gameObject.activeSelf);
        Assert.Contains("requestIsolationMode(33)", Press("Configure"));
        Assert.True(PlanMain.Instance.isolationMode);
        host.Run("quit_isolation");
        Assert.False(PlanMain.Instance.isolationMode);

        // A locked piece offers neither Delete, Flip nor Configure, and no gizmo handles.
        Load(Plan("<object item='zenderia_white:chair' x='0' y='0' locked='1'/>"));
        Tap(At(0, 0));
        menu = Menu;
        Assert.Equal(new[] { "Duplicate", "Info" }, menu.Cast<Transform>().Where(b => b.gameObject.activeSelf).Select(b => b.name).OrderBy(n => n));
        Assert.Empty(Object.FindObjectOfType<PlanObjectGizmo>().GetComponentsInChildren<PlanObjectGizmoRotator>());
        host.Run("set_view 0");
    }

    [Fact]
    public void NotEditablePlan()
    {
        host.Run("set_view 0");
        host.Run("set_view 1");
        host.Run("set_plan_xml @plan.xml -1 0");
        host.Run("frames 20");
        // Neither the text nor the measure's handles take taps and drags.
        var output = Tap(At(2500, 2000)) + host.Run("key A down") + host.Run("key A up");
        Assert.Null(Selected);
        Assert.DoesNotContain("setTextElementContent", output);
        Vector2 h = All<MeasureView2dHandle>().First().transform.position;
        Assert.DoesNotContain("setMeasurePoint", Drag(h, h + new Vector2(100, 100)));
        host.Run("set_view 0");
    }

    [Fact]
    public void DeleteKeyAndTextEdit()
    {
        Load();
        // Typing into the selected text and submitting stores it in the core; the Delete key meanwhile removes nothing.
        var output = Tap(At(2500, 2000));
        foreach (var key in new[] { "Space", "A", "Delete", "Return" })
            output += host.Run($"key {key} down") + host.Run($"key {key} up");
        Assert.Contains("setTextElementContent(40, \"Living room a\")", output);
        Assert.DoesNotContain("removeElement", output);
        Assert.EndsWith("endInteraction()", output.Trim());
        Assert.Equal("Living room a", ((TextViewModel)All<TextView2d>().Single().viewModel).textContent);
        // A text left blank becomes "Enter text" when deselected.
        Tap(At(2500, 2000));
        for (int i = 0; i < 13; i++) { host.Run("key Backspace down"); host.Run("key Backspace up"); }
        Assert.Contains("setTextElementContent(40, \"Enter text\")", Tap(At(9500, 2000)));

        // The Delete key removes the selected element; with nothing selected it does nothing.
        Tap(At(1500, 2500));
        Assert.Contains("removeElement(32)", host.Run("key Delete down") + host.Run("key Delete up"));
        Assert.DoesNotContain(All<ObjectView>(), v => v.viewModel.id == "zenderia_white:chair");
        Tap(At(9500, 2000));
        Assert.DoesNotContain("removeElement", host.Run("key Delete down") + host.Run("key Delete up"));
        host.Run("set_view 0");
    }
}
