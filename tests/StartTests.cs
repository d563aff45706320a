using Xunit;
using Zenderia;

[Collection("Host")]
public class StartTests
{
    readonly HostFixture host;

    public StartTests(HostFixture host) { this.host = host; }

    [Fact]
    public void BootPlanSceneAndBack()
    {
        var settings = MainController.settings;
        Assert.Contains($"initUnityInterfaceCallbacks({settings.libraryHashCodeInterface})", host.BootOutput);
        Assert.Contains($"initUnityConfiguratorInterfaceCallbacks({settings.libraryHashCode})", host.BootOutput);
        Assert.Contains($"initUnityPlannerInterfaceCallbacks({settings.libraryHashCode})", host.BootOutput);
        Assert.Contains("setViewSnapDist(30)", host.BootOutput);
        Assert.Contains("onUnityZenderiaMainLoaded(\"12\")", host.BootOutput);
        host.Run("set_view 1");
        Assert.NotNull(HostFixture.Find<PlanMain>());
        Assert.Contains("onUnityCleared()", host.Run("set_view 0"));
        Assert.Null(HostFixture.Find<AppMain>());
    }
}
