using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenderia;
using Zenderia.Planner;
using static HostFixture;

/// <summary>Plan tools (issue 11, jobs 9-13): wall drawing, measure tool, draft image, tenant skin, first person.</summary>
[Collection("Host")]
public class PlanToolTests
{
    readonly HostFixture host;

    public PlanToolTests(HostFixture host) { this.host = host; }

    void Open(string elements = "")
    {
        host.Run("set_view 1");
        host.Run(string.Format(RoomPlan, elements));
        host.Run("frames 5");
    }

    /// <summary>A tap (the pointer moves there first), then time enough that the next one is no double tap.</summary>
    string Tap(float x, float y, int frames = 10)
    {
        var s = host.Run($"mouse {x} {y} move") + host.Run($"mouse {x} {y} down") + host.Run($"mouse {x} {y} up");
        return s + host.Run("frames " + frames);
    }

    string Drag(float x0, float y0, float x1, float y1, int hold = 1)
    {
        var s = host.Run($"mouse {x0} {y0} move") + host.Run($"mouse {x0} {y0} down");
        for (int i = 1; i <= 4; i++) s += host.Run($"mouse {x0 + (x1 - x0) * i / 4} {y0 + (y1 - y0) * i / 4} move");
        return s + host.Run("frames " + hold) + host.Run($"mouse {x1} {y1} up");
    }

    static Vector2 Ground(float x, float y)
    {
        Vector2 p;
        Assert.True(MainCamera.Instance.GetGroundPosition(new Vector2(x, y), out p));
        return p;
    }

    [Fact]
    public void DrawWallsTapByTapUntilTheRoomClosesOrADoubleTap()
    {
        host.Run("set_view 1");
        host.Run("set_plan_xml \"<plan unit='2'/>\" -1 1");
        // An empty plan: the first tap on the ground starts drawing, each tap fixes a node, the tap on the start closes.
        Assert.Contains("beginDrawing((0, 0))", Tap(640, 360));
        Assert.Contains("forceNode((2777.78, 0))", Tap(840, 360));
        Tap(840, 160);
        var closed = Tap(640, 360);
        Assert.Contains("forceNode((0, 0))", closed);
        Assert.Contains("requestFloorMesh2d(", closed);
        Assert.Equal(3, PlannerInterface.planViewModel.wallCount);
        Assert.False(PlanMain.Instance.IsInteractionActive());
        // With walls, a single tap starts nothing; a double tap does, and a double tap on the floating node ends it.
        Assert.DoesNotContain("beginDrawing", Tap(1040, 360));
        host.Run("mouse 1040 360 down"); host.Run("mouse 1040 360 up");
        Assert.Contains("beginDrawing(", Tap(1040, 360));
        Tap(1040, 160, 2);
        host.Run("mouse 1040 160 down"); host.Run("mouse 1040 160 up");
        Assert.Contains("cancelDrawing()", Tap(1040, 160));
        Assert.Equal(4, PlannerInterface.planViewModel.wallCount);
        Assert.False(PlanMain.Instance.IsInteractionActive());
        host.Run("set_view 0");
    }

    [Fact]
    public void MeasureToolTapsAMeasureWhoseHandlesMoveItsPoints()
    {
        Open();
        // Off again before a tap: the tap adds nothing.
        host.Run("request_measure_tool_active 1");
        host.Run("request_measure_tool_active 0");
        Assert.DoesNotContain("addMeasure", Tap(600, 300));
        host.Run("request_measure_tool_active 1");
        Assert.Contains("addMeasure(", Tap(600, 300));
        host.Run("mouse 700 320 move");
        var measure = PlanMain.Instance.plan.GetLatestMeasure();
        Near(Ground(700, 320), measure.point2);
        // Out of the room the end stays under the still pointer: the camera waits for the measure.
        var outside = Ground(1250, 320);
        host.Run("mouse 1250 320 move");
        host.Run("frames 5");
        Near(outside, measure.point2);
        Assert.Contains("endInteraction()", Tap(800, 300));
        Near(Ground(600, 300), measure.point1);
        Near(Ground(800, 300), measure.point2);
        // The tool is off after one measure.
        Assert.DoesNotContain("addMeasure", Tap(700, 500));
        // The end handle follows a drag; the centre handle moves both points.
        Assert.Contains("endInteraction()", Drag(800, 300, 800, 400));
        Near(Ground(800, 400), measure.point2);
        // (The drag begins a quarter of the way, past the drag threshold.)
        var shift = Ground(700, 450) - Ground(700, 375);
        Drag(700, 350, 700, 450);
        Near(Ground(600, 300) + shift, measure.point1);
        Near(Ground(800, 400) + shift, measure.point2);
        // It waits as well for an end handle (now at 800, 475) dragged out of the room.
        outside = Ground(1250, 475);
        Drag(800, 475, 1250, 475);
        Near(outside, measure.point2);
        host.Run("set_view 0");
    }

    [Fact]
    public void SelectedFurnitureShowsItsDistancesToTheWalls()
    {
        // A chair turned a quarter, and a door in the bottom wall.
        Open("<object id='30' item='zenderia_white:chair' x='1000' y='1000' rot='1.5708' w='500' d='500' h='900'/>"
            + "<object id='31' item='zenderia_white:door' type='door' wall='10' along='1000' w='900' d='200' h='2100'/>");
        string Lines() => string.Join("; ", UnityEngine.Object.FindObjectsOfType<Measurement>().Where(m => m.transform.parent == MainController.guiCanvasConstant.transform)
            .Select(m => m.GetComponentInChildren<UnityEngine.UI.Text>().text + "@" + Mathf.RoundToInt(m.endPoint.x * 10) + "," + Mathf.RoundToInt(m.endPoint.z * 10)));
        Tap(415, 248);
        // Lines end at the inner wall faces: x 0.1 and 3.9, z 0.1 and 2.9 (m; the ends below are in dm).
        Assert.StartsWith("2650 mm@39,10; 650 mm@1,10; 650 mm@10,1; 1650 mm@10,29;", Lines());
        Tap(415, 23);
        Assert.StartsWith("550 mm@0,0; 2550 mm@40,0;", Lines());
        host.Run("set_view 0");
    }

    [Fact]
    public void DraftImageIsFittedScaledByTheTapeAndDeleted()
    {
        Open();
        // No draft yet: nothing to scale, apply or delete.
        Assert.Contains("GetDraftScale -> 0", host.Run("GetDraftScale"));
        Assert.DoesNotContain("removeElement", host.Run("ApplyDraft") + host.Run("DeleteDraft"));
        host.Run("RequestDraftToolActive 1");
        var png = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "ZenderiaCoreJNI-data/images/sketch.png")));
        Assert.Contains("addImage(\"sketch.png\"", host.Run("SetDraft sketch.png 2000 1500 1 0 " + png));
        // The 12 x 6 px image (12 x 6 mm) fills 80 % of the view's width at its centre.
        var image = HostFixture.Find<ImageView>();
        Near(Ground(640, 360), new Vector2(image.transform.position.x, image.transform.position.z));
        float scale = float.Parse(host.Run("GetDraftScale").Split("-> ")[1].Split('\n')[0], System.Globalization.CultureInfo.InvariantCulture);
        Assert.Equal(0.8f * (Ground(1280, 360).x - Ground(0, 360).x), 0.012f * scale, 2);
        // The tape spans the image; its end dragged to the image centre, typing 2000 mm as its length and applying
        // makes the image 4 m wide.
        Drag(1152, 360, 640, 360);
        var tape = HostFixture.Find<DraftMeasurementInputField>();
        var label = ((RectTransform)tape.transform).anchoredPosition * MainController.guiScale;
        Tap(label.x, label.y, 2);
        foreach (var k in Enumerable.Repeat("Backspace", 12).Concat(new[] { "Alpha2", "Alpha0", "Alpha0", "Alpha0", "Return" }))
        {
            host.Run($"key {k} down");
            host.Run($"key {k} up");
        }
        Assert.Contains("setImageSize(", host.Run("ApplyDraft"));
        scale = float.Parse(host.Run("GetDraftScale").Split("-> ")[1].Split('\n')[0], System.Globalization.CultureInfo.InvariantCulture);
        Assert.Equal(4f, 0.012f * scale, 2);
        Assert.Equal(scale, image.transform.localScale.x, 2);
        Assert.Contains("removeElement(", host.Run("DeleteDraft"));
        Assert.Null(HostFixture.Find<ImageView>());
        Assert.Contains("GetDraftScale -> 0", host.Run("GetDraftScale"));
        host.Run("set_view 0");
    }

    [Fact]
    public void TenantSkinShowsTheThreeLogos()
    {
        host.Run("set_view 1");
        var data = Path.Combine(AppContext.BaseDirectory, "ZenderiaCoreJNI-data");
        host.Run($"SetTenantSkinElements {data}/images/sketch.png file://{data}/textures/oak.png {data}/images/sketch.png");
        host.Run("frames 20");
        // Logo at half size, note at full size, product logo at 0.4 (guiScale 1); the sketch is 12 x 6 px.
        foreach (var (name, size) in new[] { ("SkinLogo", new Vector2(6, 3)), ("SkinNote", new Vector2(8, 8)), ("SkinZenderiaLogo", new Vector2(4.8f, 2.4f)) })
        {
            var logo = GameObject.Find(name);
            Assert.NotNull(logo.GetComponent<UnityEngine.UI.Image>().sprite);
            Near(size, ((RectTransform)logo.transform).sizeDelta);
        }
        // An empty path hides its element.
        host.Run($"SetTenantSkinElements \"\" {data}/textures/oak.png {data}/images/sketch.png");
        Assert.Null(GameObject.Find("SkinLogo"));
        host.Run("set_view 0");
    }

    [Fact]
    public void FirstPersonWalkerEntersTheRoomAndWalksByKeyAndJoystick()
    {
        Open();
        var walker = MainCamera.Instance.GetComponent<FirstPersonCameraController>().character;
        Assert.False(walker.gameObject.activeInHierarchy);
        host.Run("set_camera_mode_first_person");
        host.Run("frames 20");
        // Inside the room, standing on the ground, the camera at its eyes.
        var start = walker.transform.position;
        Assert.InRange(start.x, 0, 4);
        Assert.InRange(start.z, 0, 3);
        Assert.Equal(1f, start.y, 2);
        Assert.Equal(1.6f, MainCamera.Instance.transform.position.y, 2);
        // W walks forward (7 m/s, so 3.5 m in 15 frames of 1/30 s) towards a corner and stops short of its walls.
        var forward = walker.transform.forward;
        host.Run("key W down");
        host.Run("frames 15");
        host.Run("key W up");
        var end = walker.transform.position;
        Assert.True(Vector3.Dot(end - start, forward) > 0.5f);
        Assert.InRange(end.x, 0.3f, 3.7f);
        Assert.InRange(end.z, 0.3f, 2.7f);
        // The left joystick pushed down walks back; the right one pushed right turns.
        Drag(150, 150, 150, 50, 10);
        Assert.True(Vector3.Dot(walker.transform.position - end, forward) < -0.5f);
        float yaw = walker.transform.eulerAngles.y;
        Drag(1130, 150, 1230, 150, 5);
        Assert.True(Mathf.DeltaAngle(yaw, walker.transform.eulerAngles.y) > 10);
        // A drag elsewhere turns the view about as the orbit camera does, 0.3 degrees a pixel.
        yaw = walker.transform.eulerAngles.y;
        Drag(640, 500, 720, 500);
        Assert.InRange(Mathf.DeltaAngle(yaw, walker.transform.eulerAngles.y), 20, 30);
        // On a canvas scaled 2 (the left joystick's base at pixel 300, 300), a finger 400 pixels away takes the base along, the knob on its rim.
        var knob = walker.transform.Find("Joysticks/Move/Knob");
        knob.parent.parent.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>().scaleFactor = 2;
        host.Run("frames 1");
        foreach (var step in new[] { "300 300 move", "300 300 down", "500 300 move", "700 300 move" }) host.Run("mouse " + step);
        Assert.Equal(150, knob.localPosition.magnitude, 0);
        host.Run("mouse 700 300 up");
        host.Run("set_camera_mode_ortho");
        host.Run("frames 20");
        Assert.False(walker.gameObject.activeInHierarchy);
        host.Run("set_view 0");
    }
}
