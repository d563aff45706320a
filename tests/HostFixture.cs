using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the engine stand-in once on the project's Assets through the host's command class and captures what
/// is printed: the engine's and host's lines (Console) and the core's (its log).
/// </summary>
public sealed class HostFixture : IDisposable
{
    readonly StringWriter console = new StringWriter();

    /// <summary>
    /// set_plan_xml of a 4 m x 3 m room with {0} in it; in the 1280 x 720 top view its centre (2000, 1500) lies at
    /// the screen centre.
    /// </summary>
    public const string RoomPlan = "set_plan_xml \"<plan unit='2'><node id='1' x='0' y='0'/><node id='2' x='4000' y='0'/><node id='3' x='4000' y='3000'/>"
        + "<node id='4' x='0' y='3000'/><wall id='10' from='1' to='2' thickness='200' height='2500'/><wall id='11' from='2' to='3' thickness='200' height='2500'/>"
        + "<wall id='12' from='3' to='4' thickness='200' height='2500'/><wall id='13' from='4' to='1' thickness='200' height='2500'/><floor id='20' nodes='1 2 3 4'/>{0}</plan>\" -1 1";

    /// <summary>What the boot printed.</summary>
    public string BootOutput { get; }

    public HostFixture()
    {
        Console.SetOut(console);
        Host.Commands.Boot();
        BootOutput = Take();
    }

    /// <summary>Runs one command line as the host does (with its frame) and returns what it printed.</summary>
    public string Run(string line)
    {
        Take();
        Host.Commands.Execute(line);
        return Take();
    }

    /// <summary>Everything printed since the last call: Console's lines, then the core's.</summary>
    public string Take()
    {
        var text = console.ToString() + Host.Commands.TakeCoreOutput() + "\n";
        console.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>The first active object with this component, or null.</summary>
    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>Every active object with this component.</summary>
    public static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"{expected} != {actual}");

    public void Dispose() => Engine.Quit();
}

[CollectionDefinition("Host")]
public sealed class HostCollection : ICollectionFixture<HostFixture> { }
