/*
 * Exercises the Object view by sending command lines through the shared HostFixture and checking
 * two things: what gets printed (core requests and errors) and the engine objects the commands
 * create. Shelf() is the common setup: it shows configuration 2, runs 60 frames so loading can
 * finish, and tells the two boxes apart by their world x position. Tap, ScreenOf and RendererOf
 * turn a component into screen points for mouse commands. Dispose closes the view and clears
 * stored content after each test, so every test starts from the same state on one booted engine.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenderia;
using Zenderia.Configurator;
using static HostFixture;

/// <summary>The Object view (issue 12): a static item, a configured object, its configurator, catalog and materials.</summary>
[Collection("Host")]
public class ObjectTests : System.IDisposable
{
    /// <summary>
    /// Shared by every test in the "Host" collection, so all tests drive one engine and one console
    /// capture.
    /// </summary>
    readonly HostFixture host;

    public ObjectTests(HostFixture host) { this.host = host; }

    /// <summary>After each test: no view, no stored content, so the next test's content is new to the scripts.</summary>
    public void Dispose()
    {
        // Run first discards anything printed earlier, so neither these teardown lines nor their
        // output reach the next test.
        host.Run("set_view 0");
        host.Run("clear_content");
    }

    /// <summary>
    /// Returns the first active ObjectView, or null; the tests rely on there being one, as
    /// StaticItemShownReplacedOrMissing asserts.
    /// </summary>
    static ObjectView View() => HostFixture.Find<ObjectView>();

    /// <summary>Shows configuration 2 "shelf": its root and the left (glass) and right (lacquer) boxes on it.</summary>
    (string output, ComponentView root, ComponentView left, ComponentView right) Shelf()
    {
        // The outputs of both commands are joined, so callers can search the load requests and the
        // frames' errors together.
        var output = host.Run("set_plan_object 2 1") + host.Run("frames 60");
        var root = View().GetConfigurable().rootComponent;
        // GetComponentsInChildren includes the root itself, hence the filter. Sorting by world x
        // puts the left box at index 0. With fewer than two boxes the indexing throws.
        var boxes = root.GetComponentsInChildren<ComponentView>().Where(c => c != root).OrderBy(c => c.transform.position.x).ToArray();
        return (output, root, boxes[0], boxes[1]);
    }

    static Vector3 ScreenOf(Renderer r) => Camera.main.WorldToScreenPoint(r.bounds.center);

    /// <summary>
    /// Takes the first renderer whose nearest ComponentView ancestor is c, so meshes of child
    /// components docked on c are skipped; throws if c has none.
    /// </summary>
    static Renderer RendererOf(ComponentView c) => c.GetComponentsInChildren<MeshRenderer>().First(r => r.GetComponentInParent<ComponentView>() == c);

    /// <summary>
    /// Sent as three separate command lines; the output is joined in order so a request printed at
    /// any step is found.
    /// </summary>
    string Tap(Vector3 p) =>
        host.Run($"mouse {p.x} {p.y} move") + host.Run($"mouse {p.x} {p.y} down") + host.Run($"mouse {p.x} {p.y} up");

    /// <summary>The camera looks at the point, within a degree.</summary>
    static void AssertLooksAt(Vector3 point) =>
        Assert.True(Vector3.Angle(Camera.main.transform.forward, point - Camera.main.transform.position) < 1f);

    [Fact]
    public void StaticItemShownReplacedOrMissing()
    {
        // 16711680 is 0xFF0000, which shows up below as the colour (1, 0, 0); the sizes 500 500
        // 900 mm become bounds of 0.5 x 0.9 x 0.5 m.
        var output = host.Run("set_item zenderia_white:chair 500 500 900 1 0 16711680") + host.Run("frames 60");
        Assert.Contains("onUnityZenderiaPlanLoaded()", output);
        var model = View().transform.Find("chair(Clone)");
        Assert.Equal(new[] { "Seat", "Back" }, model.GetComponentsInChildren<MeshRenderer>().Select(r => r.name));
        Assert.All(model.GetComponentsInChildren<MeshRenderer>(), r => Assert.True(r.enabled && r.material.color == new Color(1, 0, 0)));
        var bounds = View().boundsTarget;
        Near(new Vector3(0.5f, 0.9f, 0.5f), bounds.bounds.size, 1e-3f);
        AssertLooksAt(bounds.center);
        Assert.Equal(Vector3.one * 100, HostFixture.Find<Room>().transform.localScale);

        host.Run("set_item zenderia_white:door 900 100 2100 0 0 -1");
        host.Run("frames 60");
        // Setting a second item replaces the first, so exactly one ObjectView remains.
        Assert.Single(Object.FindObjectsOfType<ObjectView>());
        Assert.NotNull(View().transform.Find("door(Clone)"));
        Assert.Null(GameObject.Find("chair(Clone)"));

        output = host.Run("set_item zenderia_white:nothing 500 500 900 0 0 -1") + host.Run("frames 60");
        Assert.Contains("[Error] Loading CatalogItem failed!", output);
        Assert.NotNull(View().GetComponent<ObjectViewMissingBox>());

        // An item whose model fails to load shows the missing box, also when it is set again.
        host.Run("set_item zenderia_white:lamp 500 500 900 0 0 -1");
        // Answers the lamp's catalog request with a bundle path that cannot load.
        host.Run("on_catalog_item_loaded zenderia_white:lamp \"{\\\"threeDimensionalAssetIOS\\\":\\\"file:///nothing.bundle\\\"}\"");
        foreach (var item in new[] { "chair", "lamp", "chair", "lamp" })
        {
            host.Run($"set_item zenderia_white:{item} 500 500 900 0 0 -1");
            host.Run("frames 20");
            // Alternating chair and lamp checks both that the missing box appears for the failing
            // item and that it is removed for a working one.
            Assert.Equal(item == "lamp", View().GetComponent<ObjectViewMissingBox>() != null);
        }
    }

    [Fact]
    public void ConfiguredObjectBuiltOnceAndFramed()
    {
        var (output, root, left, right) = Shelf();
        Assert.Contains("onUnityZenderiaPlanLoaded()\nrequestPlanObjectConstruction(", output);
        // Split gives one more part than there are matches, so after Skip(1) Single means exactly
        // one construction request.
        Assert.Single(output.Split("requestPlanObjectConstruction").Skip(1));
        Assert.Equal(View().transform, root.transform.parent);
        Assert.Equal(new[] { root, root }, new[] { left.parentComponent, right.parentComponent });
        // The left box sits 0.3 m left of the root's origin and 0.04 m up.
        Near(new Vector3(-0.3f, 0.04f, 0), left.transform.localPosition, 1e-3f);
        // 24 vertices means a box with four separate vertices per face.
        Assert.Equal(24, RendererOf(right).GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Near(new Vector3(1.2f, 0.34f, 0.35f), View().boundsTarget.bounds.size, 1e-3f);
        AssertLooksAt(View().boundsTarget.center);

        // Take returns just "\n" when nothing was printed, so setting the same content again sends
        // no requests and keeps the root.
        Assert.Equal("\n", host.Run("set_plan_object 2 1"));
        Assert.Equal(root, View().GetConfigurable().rootComponent);

        // Clearing destroys every component, also the parts their parents' OnDestroy undocks.
        host.Run("clear_content");
        // Unity's overloaded == reports destroyed objects as null, which is what this checks.
        Assert.True(root == null && left == null && right == null);
        Assert.Contains("SelectObject not found!", host.Run("select_object 2"));

        // Content the app marks read-only stays so through its bounds updates.
        host.Run("set_plan_object 2 0");
        host.Run("frames 60");
        Assert.False(View().editable);

        // Tearing the root down with its children undocks each of them (the view change after the test destroys them).
        root = View().GetConfigurable().rootComponent;
        var parts = root.GetComponentsInChildren<ComponentView>();
        // With true the children go too; the assertion below requires both the component link and
        // the transform parent to be cleared.
        root.UnInit(true);
        Assert.All(parts, c => Assert.True(c.parentComponent == null && c.transform.parent == null));
    }

    [Fact]
    public void MaterialsAndTexturesByKey()
    {
        var (output, root, left, right) = Shelf();
        // sharedMaterial returns the instances the callbacks below update, so the same references
        // show later changes.
        Material walnut = RendererOf(root).sharedMaterial, glass = RendererOf(left).sharedMaterial, lacquer = RendererOf(right).sharedMaterial;
        Assert.Equal((0.6f, 0.2f, 8), (walnut.GetFloat(MaterialUtils.glossinessPropId), walnut.GetFloat(MaterialUtils.metallicPropId), walnut.mainTexture.width));
        Assert.Equal((0.3f, MaterialUtils.StandardShaderMode.Transparent), (glass.color.a, MaterialUtils.GetStandardShaderMode(glass)));
        // Premultiplied: source blend One, no depth writes; cut out later, it blends nothing and writes depth again.
        Assert.Equal((1f, 0f), (glass.GetFloat(MaterialUtils.srcBlendPropId), glass.GetFloat(MaterialUtils.zWritePropId)));
        // Adding alphaCutoff switches the glass from Transparent to Cutout, which resets the
        // destination blend to 0 and turns depth writes back on.
        host.Run("on_material_loaded glass \"{\\\"alpha\\\":0.3,\\\"alphaCutoff\\\":0.5}\"");
        Assert.Equal((MaterialUtils.StandardShaderMode.Cutout, 0f, 1f), (MaterialUtils.GetStandardShaderMode(glass), glass.GetFloat(MaterialUtils.dstBlendPropId), glass.GetFloat(MaterialUtils.zWritePropId)));
        // The lacquer's load error was already in Shelf's output, and its colour stays white.
        Assert.Contains("[Error] OnMaterialLoadedError lacquer", output);
        Assert.Equal(Color.white, lacquer.color);

        host.Run("on_material_loaded walnut \"{\\\"basecolor\\\":{\\\"r\\\":1,\\\"g\\\":0,\\\"b\\\":0},\\\"alphaCutoff\\\":0.5}\"");
        Assert.Equal((new Color(1, 0, 0), MaterialUtils.StandardShaderMode.Cutout), (walnut.color, MaterialUtils.GetStandardShaderMode(walnut)));
        // A null texture answer is reported as an error and keeps the 8-pixel texture already
        // applied.
        Assert.Contains("OnTexturesLoadedError id:walnut", host.Run("on_textures_loaded walnut null"));
        Assert.Equal(8, walnut.mainTexture.width);

        // A content swap keeps the materials the new content needs: they are not asked for again.
        host.Run("set_item zenderia_white:chair 500 500 900 0 0 -1");
        host.Run("clear_content");
        // The materials survive set_item and clear_content: the rebuilt shelf sends no
        // requestMaterial and still has walnut's red.
        output = Shelf().output;
        Assert.DoesNotContain("requestMaterial", output);
        Assert.Equal(new Color(1, 0, 0), RendererOf(View().GetConfigurable().rootComponent).sharedMaterial.color);
    }

    [Fact]
    public void TapSelectsAndDocksOnAHintDeleteRemoves()
    {
        var (_, root, left, right) = Shelf();
        Assert.Contains($"requestSelectComponent({right.id})", Tap(ScreenOf(RendererOf(right))));
        Assert.Equal(right.selectable, SelectionManager.selected);
        Assert.Contains($"requestDeleteComponent({right.id})", host.Run("key Delete down") + host.Run("key Delete up"));
        Assert.True(right == null);

        // With the right box deleted, this point in the root's local space hits only the root.
        Tap(Camera.main.WorldToScreenPoint(root.transform.TransformPoint(new Vector3(0.4f, 0.02f, -0.1f))));
        Assert.Equal(root.selectable, SelectionManager.selected);
        // Deleting the root is not requested.
        Assert.DoesNotContain("requestDeleteComponent", host.Run("key Delete down") + host.Run("key Delete up"));

        Assert.Contains($"requestPreviewGeometry({left.id}, ", host.Run($"activate_dock_hints {left.id}") + host.Run("frames 40"));
        var hints = Object.FindObjectsOfType<SnapHint>();
        Assert.Equal(new[] { 1, 2 }, hints.Select(h => h.parentDockId).OrderBy(i => i));
        var free = hints.First(h => h.parentDockId == 2);
        // Dock 2 is the free one. The core offset (300, 0, 40) mm shows up as a local position of
        // (0.3, 0.04, 0) m, with the core's z as the view's y.
        Assert.Contains($"requestDockComponent({left.id}, 1, {root.id}, 2, (300, 0, 40))", Tap(ScreenOf(free.GetComponent<Renderer>())) + host.Run("frames 2"));
        Near(new Vector3(0.3f, 0.04f, 0), left.transform.localPosition, 1e-3f);
        Assert.Empty(Object.FindObjectsOfType<SnapHint>());

        host.Run($"activate_dock_hints {root.id}");
        var popUp = HostFixture.Find<PopUp>();
        // No hint fits the root, so a pop-up says so instead.
        Assert.Contains("Does not fit!", popUp.GetComponentInChildren<UnityEngine.UI.Text>().text);
        // A tap on empty space ends the snapping through the core.
        Assert.Contains("requestDeactivateDockHints()", Tap(new Vector3(20, 20)));
        Assert.False(SnapManager.snappingActive);
        Assert.True(root.visible && root.interactive);
    }

    [Fact]
    public void DockHintsTurnWithTheObject()
    {
        var (_, root, left, _) = Shelf();
        // 1.5708 is about π/2 radians, a quarter turn.
        host.Run($"update_plan_object_rotation {View().viewModel.configurationId} 0 0 1.5708");
        host.Run($"activate_dock_hints {left.id}");
        host.Run("frames 40");
        // Every hint refers to the same preview component, so the first one is enough.
        var preview = Object.FindObjectsOfType<SnapHint>().First().preview.previewComponent.id;
        // A point and a line dock pair turned a quarter about the model's x axis (the view's -x): their hints turn so in the turned object.
        host.Run($"set_preview_point_associations {preview} \"{root.id} 2 {left.id} 1 0 0 0 1.5708 0 0\"");
        host.Run($"set_preview_line_associations {preview} \"{root.id} 2 {left.id} 1 0 0 0 1.5708 0 0 0 0 0 100 0 0 0 0 0 100 0 0\"");
        var turned = root.transform.rotation * Quaternion.Euler(-90, 0, 0);
        // Hints still aligned with the root are left out; only the two from the associations are
        // turned.
        var hints = Object.FindObjectsOfType<SnapHint>().Where(h => Quaternion.Angle(h.transform.rotation, root.transform.rotation) > 1).ToArray();
        Assert.Equal(2, hints.Length);
        Assert.All(hints, h => Assert.True(Quaternion.Angle(turned, h.transform.rotation) < 0.1f, h.transform.rotation.eulerAngles.ToString()));
        // Ends snapping so no hints carry over into the next test.
        Tap(new Vector3(20, 20));
    }

    [Fact]
    public void ExternalDragDocksOrDeletes()
    {
        var (_, root, left, right) = Shelf();
        // The app's first drop, with no drag begun, does nothing; the drag after it goes as usual.
        Assert.DoesNotContain("request", host.Run("drag_end 200 200 0"));
        // 910 is the id of the component being dragged in from outside; 40 frames let its preview
        // geometry arrive.
        Assert.Contains("requestPreviewGeometry(910, ", host.Run("drag_start 200 200 910") + host.Run("frames 40"));
        var hint = Object.FindObjectsOfType<SnapHint>().First(h => h.parentComponent == right);
        var p = ScreenOf(hint.GetComponent<Renderer>());
        host.Run($"drag_update {p.x} {p.y} 910");
        // The offset (0, 0, 300) stacks it on the right box, which makes the bounds 0.3 m taller:
        // 0.34 becomes 0.64.
        Assert.Contains($"requestDockComponent(910, 1, {right.id}, 2, (0, 0, 300))", host.Run($"drag_end {p.x} {p.y} 910") + host.Run("frames 2"));
        var docked = GameObject.Find("Component_910").GetComponent<ComponentView>();
        Assert.Equal(right, docked.parentComponent);
        Near(new Vector3(1.2f, 0.64f, 0.35f), View().boundsTarget.bounds.size, 1e-3f);

        // The cabinet fits nowhere on the shelf: dropped on nothing it is deleted.
        var output = host.Run("drag_start 200 200 900") + host.Run("frames 40") + host.Run("drag_update 100 100 900") + host.Run("drag_end 100 100 900") + host.Run("frames 2");
        // A drop away from any hint deletes the dragged component instead of docking it.
        Assert.Contains("requestDeleteComponent(900)", output);
        Assert.Null(GameObject.Find("Component_900"));
    }

    [Fact]
    public void FrameOneComponentThenTheWholeObject()
    {
        var (_, _, left, right) = Shelf();
        // The camera position while it frames the whole object, used to compare against after the
        // single-component framing ends.
        var whole = Camera.main.transform.position;
        host.Run($"frame_static_component {left.id}");
        host.Run("frames 60");
        // Framing one component switches the controller to Planner; clear_frame_static switches
        // back to BoundsTarget and the earlier position.
        Assert.Equal(CameraController.CameraType.Planner, MainCamera.Instance.currentController.type);
        AssertLooksAt(left.center);
        Assert.True(Vector3.Distance(Camera.main.transform.position, left.center) < Vector3.Distance(whole, left.center));

        host.Run("clear_frame_static");
        host.Run("frames 60");
        Assert.Equal(CameraController.CameraType.BoundsTarget, MainCamera.Instance.currentController.type);
        Near(whole, Camera.main.transform.position, 1e-3f);

        // An unknown id only prints an error; the camera does not move.
        Assert.Contains("Component 5555 not found", host.Run("frame_static_component 5555") + host.Run("frames 5"));
        Near(whole, Camera.main.transform.position, 1e-3f);

        // The framing left behind no longer reacts when its component goes.
        host.Run($"frame_static_component {right.id}");
        host.Run($"delete_component {left.id}");
        host.Run("frames 60");
        // After left is deleted, the camera stays on right.
        AssertLooksAt(right.center);
    }
}
