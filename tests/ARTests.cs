using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zenderia;
using static HostFixture;

/// <summary>The AR view (issue 14) on the Wikitude stand-in: content, visibility, placement, tracking, gestures.</summary>
[Collection("Host")]
public class ARTests
{
    readonly HostFixture host;

    public ARTests(HostFixture host) { this.host = host; }

    /// <summary>The room with the sideboard (configuration 1) in its middle.</summary>
    static readonly string SideboardRoom = string.Format(RoomPlan, "<object id='30' configuration='1' x='2000' y='1500'/>");

    /// <summary>A fresh AR view, whatever the last test left.</summary>
    void OpenAR()
    {
        host.Run("set_view 0");
        host.Run("set_view 2");
    }

    static ARMain AR => HostFixture.Find<ARMain>();

    static ObjectView Content => HostFixture.Find<ObjectView>();

    /// <summary>The AR view with the sideboard as its content, tracked and placed in front of the camera.</summary>
    void TrackedSideboard()
    {
        OpenAR();
        host.Run("set_configuration sideboard");
        host.Run("augmented_start_tracking");
        host.Run("frames 2");
        host.Run("augmented_reset_transformation");
    }

    static Vector2 ScreenOf(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    [Fact]
    public void ContentIsPlacedUnderTheRoot()
    {
        OpenAR();
        var ar = AR;
        Assert.IsType<ARWikitudeMain>(ar);
        Assert.Contains("onUnityZenderiaPlanLoaded()", host.Run(SideboardRoom));
        var view = ar.plan.viewObject.transform;
        Assert.Same(ar.root, view.parent);
        var centre = ar.plan.bounds.center;
        Near(new Vector3(2, 1.25f, 1.5f), centre);
        Near(-(view.localRotation * new Vector3(centre.x, 0, centre.z)), view.localPosition);
        Assert.Equal(155, view.localEulerAngles.y, 2);
        Assert.Equal(3, Content.GetComponentsInChildren<Zenderia.Configurator.ComponentView>().Length);
        Assert.True(Content.transform.IsChildOf(ar.root));

        var output = host.Run("set_item zenderia_white:chair 500 500 900 1 1 16711680");
        Assert.Contains("clearPlan()", output);
        Assert.Contains("addPlanObject(\"zenderia_white:chair\"", output);
        Assert.Matches(@"setPlanObjectColor\(\d+, 16711680\)[\s\S]*setPlanObjectSize\(\d+, \(500, 500, 900\)[\s\S]*setPlanObjectFlipX\(\d+, true\)[\s\S]*"
            + @"setPlanObjectFlipY\(\d+, true\)[\s\S]*onUnityZenderiaPlanLoaded\(\)", output);
        Assert.Single(Object.FindObjectsOfType<ObjectView>());
        Assert.True(Content.transform.IsChildOf(ar.root));
        Assert.Equal(155, ar.plan.viewObject.transform.localEulerAngles.y, 2);

        Assert.Matches(@"addConfiguration\(""sideboard""[\s\S]*onUnityZenderiaPlanLoaded\(\)", host.Run("set_configuration sideboard"));
        Assert.True(Content.GetConfigurable() != null && Content.transform.IsChildOf(ar.root));
        Assert.Contains("onUnityZenderiaPlanLoaded()", host.Run("set_plan_object 1 1"));
        Assert.True(Content.transform.IsChildOf(ar.root));

        // From the Plan view a configuration opens the AR view first.
        host.Run("set_view 1");
        Assert.Matches(@"addConfiguration\(""1""[\s\S]*onUnityZenderiaPlanLoaded\(\)", host.Run("set_configuration 1"));
        Assert.NotNull(AR);
        Assert.True(Content.transform.IsChildOf(AR.root));
        host.Run("set_view 0");
    }

    [Fact]
    public void ShowActiveObjectOnlyThenAll()
    {
        OpenAR();
        host.Run(SideboardRoom);
        var view = AR.plan.viewObject;
        var structure = new[] { view.nodeTree, view.wallTree, view.floorTree, view.ceilingTree };
        host.Run("augmented_show_active_plan_object_only");
        Assert.All(structure, t => Assert.False(t.gameObject.activeSelf));
        Assert.True(view.planObjectsTree.gameObject.activeSelf && Content.visible);
        host.Run("augmented_show_all_plan_objects");
        Assert.All(structure, t => Assert.True(t.gameObject.activeSelf));
        Assert.True(Content.visible);
        // Without content both leave the view as it is.
        host.Run("clear_content");
        Assert.Null(AR.plan);
        Assert.DoesNotContain("[Error]", host.Run("augmented_show_active_plan_object_only") + host.Run("augmented_show_all_plan_objects"));
        host.Run("set_view 0");
    }

    [Fact]
    public void ResetTransformationPutsTheContentInFrontOnTheFloor()
    {
        TrackedSideboard();
        var ar = AR;
        var camera = Camera.main.transform;
        Assert.Equal(1.5f, camera.position.y, 3);
        // On the floor straight ahead, where the view's ray at (0.5, 0.35) meets it, facing the camera.
        var ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.35f));
        Near(ray.GetPoint(-ray.origin.y / ray.direction.y), ar.root.position);
        Assert.Equal(0, ar.root.position.y, 3);
        Assert.Equal(180, ar.root.eulerAngles.y, 2);
        Near(Vector3.zero, ar.plan.viewObject.transform.localPosition);

        // Without a recognised scene the root goes back to the origin.
        host.Run("augmented_stop_tracking");
        host.Run("frames 2");
        host.Run("augmented_reset_transformation");
        Near(Vector3.zero, ar.root.position);
        Assert.Equal(Quaternion.identity, ar.root.rotation);
        host.Run("set_view 0");
    }

    [Fact]
    public void TrackingShowsAndHidesTheContent()
    {
        OpenAR();
        host.Run("set_configuration sideboard");
        var seen = new List<bool>();
        Content.visibilityChanged += seen.Add;
        var output = host.Run("augmented_start_tracking");
        // The tracker leaves initialisation (lost), then recognises the scene (found).
        Assert.Matches(@"onMarkerLost\(\)\s*onMarkerFound\(\)", output);
        Assert.Contains(false, seen);
        Assert.True(Content.visible);
        // A second start while the scene is tracked sets no state.
        Assert.DoesNotContain("onMarker", host.Run("augmented_start_tracking"));

        seen.Clear();
        // Stopping loses the scene (hidden), and the tracker starts initialising again (shown).
        Assert.Matches(@"onMarkerLost\(\)\s*onMarkerFound\(\)", host.Run("augmented_stop_tracking"));
        Assert.Contains(false, seen);
        Assert.True(Content.visible);
        Assert.DoesNotContain("onMarker", host.Run("frames 3"));
        host.Run("set_view 0");
    }

    [Fact]
    public void GesturesSelectDeselectAndMoveTheContent()
    {
        TrackedSideboard();
        var ar = AR;
        var highlighter = HostFixture.Find<SelectionHighlighter>();
        Assert.False(highlighter.enabled);
        Assert.Null(GameObject.Find("OutOfSightArrow(Clone)"));

        // A tap on the sideboard selects it and shows the highlighter on it; 3 s later it is deselected.
        var tap = ScreenOf(ar.root.position + Vector3.up * 0.5f);
        host.Run($"mouse {tap.x} {tap.y} down");
        host.Run($"mouse {tap.x} {tap.y} up");
        Assert.Same(Content, SelectionManager.selected.target);
        Assert.True(highlighter.enabled && highlighter.GetComponent<SpriteRenderer>().enabled);
        Near(Content.transform.position, highlighter.transform.position);
        host.Run("frames 80");
        Assert.True(SelectionManager.somethingSelected);
        Assert.Contains("clearSelection()", host.Run("frames 20"));
        Assert.False(SelectionManager.somethingSelected || highlighter.enabled);
        // So it is once the view was deactivated and active again.
        ar.gameObject.SetActive(false);
        ar.gameObject.SetActive(true);
        host.Run($"mouse {tap.x} {tap.y} down");
        host.Run($"mouse {tap.x} {tap.y} up");
        Assert.Contains("clearSelection()", host.Run("frames 100"));

        // A tap on the floor clears the selection.
        host.Run($"mouse {tap.x} {tap.y} down");
        host.Run($"mouse {tap.x} {tap.y} up");
        host.Run("mouse 200 100 down");
        Assert.Contains("clearSelection()", host.Run("mouse 200 100 up"));
        Assert.False(SelectionManager.somethingSelected);

        // A drag on the floor moves the content with the finger from where the drag began.
        var start = ar.root.position;
        host.Run("mouse 640 100 down");
        host.Run("mouse 700 120 move");
        host.Run("mouse 800 150 move");
        host.Run("mouse 800 150 up");
        Assert.Equal(0, ar.root.position.y, 3);
        var expected = ScreenOf(start) + new Vector2(100, 30);
        Assert.True(Vector2.Distance(expected, ScreenOf(ar.root.position)) < 1, $"{expected} {ScreenOf(ar.root.position)}");

        // Aimed beyond the horizon it stops 25 m out, from below the aiming ray's origin.
        var ray = Camera.main.ScreenPointToRay(ScreenOf(ar.root.position) + new Vector2(0, 300));
        host.Run("mouse 640 100 down");
        host.Run("mouse 640 400 move");
        host.Run("mouse 640 700 up");
        Assert.Equal(25, Vector3.Distance(new Vector3(ray.origin.x, 0, ray.origin.z), ar.root.position), 2);

        // Dragged off the screen's right side: the arrow on the GUI canvas points there.
        host.Run("augmented_reset_transformation");
        host.Run("mouse 100 100 down");
        host.Run("mouse 150 100 move");
        host.Run("mouse 1200 100 up");
        var arrow = GameObject.Find("OutOfSightArrow(Clone)");
        Assert.NotNull(arrow);
        Assert.Same(MainController.guiCanvasConstant.transform, arrow.transform.parent);
        Assert.True(ScreenOf(ar.root.position).x > Screen.width);
        Assert.Equal(Screen.width / MainController.guiScale, ((RectTransform)arrow.transform).anchoredPosition.x, 2);
        host.Run("augmented_reset_transformation");
        Assert.False(arrow.activeSelf);
        host.Run("set_view 0");
    }
}
