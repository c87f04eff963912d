/*
 * Shared base for the game tests. It resets the static engine state a test would otherwise
 * inherit, boots a SceneMain on a fresh temporary data folder, and offers helpers that run script
 * commands and read the screen dump, the log and localized texts.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does, on a data folder of its own, and reads what it shows.</summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each test instance gets a new folder, which Dispose deletes.
    /// </summary>
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "puzzle-test-" + Guid.NewGuid().ToString("N"));
    protected SceneMain Scene;

    protected GameTest()
    {
        StoreStandIn.Reset();
        Prime31.EtceteraAndroid.cancelAllNotifications();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Application.platform = RuntimePlatform.LinuxPlayer;
    }

    protected SceneMain Launch(NorvitiaPlatform.PlatformType platform = NorvitiaPlatform.PlatformType.GooglePlay, string content = null)
    {
        return Scene = SceneBuilder.Boot(Data, platform, content);
    }

    protected static void Cmd(params string[] lines)
    {
        foreach (var line in lines) Commands.Run(line);
    }

    protected static string Shown { get { return Commands.Screen(); } }

    protected static bool Logged(string text) { return EngineHost.LogLines.Any(l => l.Contains(text)); }

    protected static string Text(string key) { return Globals.textManager.GetText(key); }

    protected MessageBoxBehaviour Box { get { return Scene.TheMessageBoxBehaviour; } }

    public void Dispose()
    {
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
    }
}
