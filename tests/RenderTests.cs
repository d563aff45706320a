/*
 * Renders the plan and configured components to images through the host and checks each result's
 * format, size and notification. Each test loads a fixed room with OpenPlan, asks for a render by
 * host command or by a direct Interface call, and decodes the returned or notified bytes with
 * AssertImage, which checks the leading bytes and reads the size from the image header. The print
 * view finishes only after a frame, so that test runs one frame before reading its notification.
 * Every test leaves the plan view with set_view 0, and the test that changes the screen size sets
 * it back to 1280 x 720, because the whole collection shares one host.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StbImageSharp;
using UnityEngine;
using Xunit;
using Zenderia;
using Zenderia.Configurator;

[Collection("Host")]
public class RenderTests
{
    // A 4 x 2.5 m room (walls 200 thick) with a sideboard and a sideboard without width.
    const string Plan = "set_plan_xml \"<plan unit='3'><node id='1' x='0' y='0'/><node id='2' x='4000' y='0'/><node id='3' x='4000' y='2500'/>"
        + "<node id='4' x='0' y='2500'/><wall id='10' from='1' to='2'/><wall id='11' from='2' to='3'/><wall id='12' from='3' to='4'/><wall id='13' from='4' to='1'/>"
        + "<object id='30' configuration='1' x='2000' y='1200'/><object id='31' configuration='1' x='1000' y='1000' w='0' d='400' h='1100'/></plan>\" -1 1";

    readonly HostFixture host;

    public RenderTests(HostFixture host) { this.host = host; }

    /// <summary>
    /// Runs 5 frames after loading, so the room and its objects are built before a test looks them
    /// up.
    /// </summary>
    void OpenPlan()
    {
        host.Run("set_view 1");
        host.Run(Plan);
        host.Run("frames 5");
    }

    /// <summary>The configuration id of the configured object this wide.</summary>
    static int Configured(float width) => UnityEngine.Object.FindObjectsOfType<ObjectView>().Select(v => v.viewModel)
        .First(m => m.isConfigurable && Mathf.Approximately(m.dimensions.x, width)).configurationId;

    /// <summary>Checks that the image is of that format and size.</summary>
    static void AssertImage(byte[] data, string format, int width, int height)
    {
        // PNG data begins 89 50 4E 47 and JPEG data begins FF D8 FF, so only that many leading
        // bytes are compared.
        Assert.Equal(format == "PNG" ? new byte[] { 0x89, 0x50, 0x4E, 0x47 } : new byte[] { 0xFF, 0xD8, 0xFF }, data.Take(format == "PNG" ? 4 : 3));
        // ImageInfo reads only the header, which gives width and height without decoding the
        // pixels.
        var info = ImageInfo.FromStream(new MemoryStream(data)).Value;
        Assert.Equal((width, height), (info.Width, info.Height));
    }

    /// <summary>The decoded base64 image of the core's notification line.</summary>
    static byte[] Notified(string output, string name) =>
        Convert.FromBase64String(Regex.Match(output, name + @"\(""([^""]*)""").Groups[1].Value);

    [Fact]
    public void PlanTopViewKeepsThePlanAspect()
    {
        OpenPlan();
        // Bounds 4.2 x 2.7 m plus 0.6 m: 4.8 x 3.3, aspect 1.4545.
        AssertImage(Notified(host.Run("create_plan_top_view 700 520"), "onPlanTopViewRendered"), "PNG", 700, 482);
        // In the 700 x 520 box the width limits, 700 / 1.4545 ≈ 481.3, expected as 482; in 720 x
        // 300 the height limits, 300 × 1.4545 ≈ 436.4, expected as 437.
        AssertImage(Notified(host.Run("create_plan_top_view 720 300"), "onPlanTopViewRendered"), "PNG", 437, 300);
        host.Run("set_view 0");
    }

    [Fact]
    public void PlanViewsFailInIsolationOrWithoutPlan()
    {
        // This puts the host in isolation mode, where a top view is refused with an error
        // notification.
        host.Run("set_plan_object 1 1");
        host.Run("frames 3");
        var output = host.Run("create_plan_top_view 720 520");
        Assert.Contains("not allowed in isolationMode", output);
        Assert.Contains("onPlanTopViewRenderError()", output);
        // Without the plan view there is no plan, so both the top view and the print view report
        // errors.
        host.Run("set_view 0");
        Assert.Contains("onPlanTopViewRenderError()", host.Run("create_plan_top_view 720 520"));
        Assert.Contains("onPlanTopPrintViewRenderError()", host.Run("create_plan_top_print_view 1000"));
    }

    [Fact]
    public void PlanPrintViewAfterOneFrame()
    {
        OpenPlan();
        host.Run("screen 1000 1600");
        // A direct call runs no frame, so the render is still pending while the canvas is in
        // ScreenSpaceCamera mode.
        Interface.CreatePlanTopPrintView(5000);
        Assert.Equal(RenderMode.ScreenSpaceCamera, MainController.guiCanvasConstant.renderMode);
        Assert.DoesNotContain("onPlanTopPrintViewRendered", host.Take());
        var output = host.Run("frames 1");
        // 2500 x 4000 keeps the screen's 1000:1600 aspect.
        Assert.Matches(@"onPlanTopPrintViewRendered\(""[^""]+"", 2500, 4000\)", output);
        AssertImage(Notified(output, "onPlanTopPrintViewRendered"), "JPG", 2500, 4000);
        Assert.Equal(RenderMode.ScreenSpaceOverlay, MainController.guiCanvasConstant.renderMode);
        // Restores the screen size the other tests expect.
        host.Run("screen 1280 720");
        host.Run("set_view 0");
    }

    /// <summary>
    /// Lists the layer of every descendant, inactive ones included, so any layer a render changes
    /// and leaves changed shows up as a different string.
    /// </summary>
    static string Layers(ComponentView root) =>
        string.Join(" ", root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject.layer));

    [Fact]
    public void ComponentViewsRestoreTheComponent()
    {
        OpenPlan();
        int id = Configured(1.6f);
        ConfiguratorInterface.TryGetPlanObject(id, out var sideboard);
        var root = sideboard.viewConfigurable.rootComponent;
        // Selecting the root turns its highlighting on; the renders must leave it on.
        host.Run("select_component " + root.id);
        var layers = Layers(root);
        Assert.True(root.GetHighlighting());

        // 1.6 x 0.4 m at 200 pixels a metre; the perspective view is square.
        AssertImage(Interface.CreateComponentTopView(id, 200).data, "PNG", 320, 80);
        AssertImage(Interface.CreateComponentPerspectiveView(id, 256).data, "PNG", 256, 256);
        // Each render's target texture is released with its camera at the end of the frame.
        var targets = HostFixture.All<Camera>().Where(c => c.name == "RenderCamera").Select(c => c.targetTexture).ToArray();
        Assert.Equal(2, targets.Length);
        Assert.DoesNotContain("[Error]", host.Run("create_component_views " + id + " 200 320 1"));
        // Unity's == null is true for destroyed objects, so this shows each target texture was
        // released.
        Assert.All(targets, t => Assert.True(t == null));
        Assert.True(root.GetHighlighting());
        Assert.Equal(layers, Layers(root));
        host.Run("set_view 0");
    }

    [Fact]
    public void ComponentViewsOfUnknownOrFlatObjectsAreEmpty()
    {
        OpenPlan();
        // Width 0 picks the object declared with w='0'.
        int flat = Configured(0);
        Assert.Equal(0, Interface.CreateComponentTopView(999, 200).length);
        Assert.Equal(0, Interface.CreateComponentPerspectiveView(999, 320).length);
        Assert.Equal(0, Interface.CreateComponentTopView(flat, 200).length);
        Assert.Equal(0, Interface.CreateComponentPerspectiveView(flat, 320).length);
        // The command form logs the reason for an empty result.
        Assert.Contains("planObject not found", host.Run("create_component_views 999 200 320 1"));
        Assert.Contains("CreateComponentViewsRoutine: ", host.Run("create_component_views " + flat + " 200 320 1"));
        host.Run("set_view 0");
    }
}
