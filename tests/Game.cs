// Starts the game in this process as a player's start would: the engine's objects of an earlier
// start are gone, Main's statics are as at a process start, and the save is the given folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static bool registered;

    public static string NewSave(string prefs = null)
    {
        string save = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(save);
        if (prefs != null) File.WriteAllText(Path.Combine(save, "playerprefs.json"), prefs);
        return save;
    }

    // Starts on the save folder (a new one if null) and runs frames until SceneController.Init ran.
    public static void Start(string save = null)
    {
        Runtime.Quit();
        foreach (FieldInfo f in typeof(Main).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) f.SetValue(null, null);
        SceneController.instance = null;
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", save ?? NewSave());
        if (!registered) Scenes.Register();
        registered = true;
        SceneManager.LoadScene(Scenes.First);
        Until(() => SceneController.instance != null && SceneController.instance.timeJobs != null);
    }

    // Opens the missions window as the menu's button does, until it has picked its mission.
    public static MissionsWindowCtrl OpenMissions()
    {
        UIController.instance.ShowMissionsWindow();
        Until(() => MissionsWindowCtrl.instance != null && MissionsWindowCtrl.instance.selectedItem != null);
        return MissionsWindowCtrl.instance;
    }

    // What the game prints, the exceptions of its callbacks included, while the action runs.
    public static string Log(Action action)
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    public static FieldInfo Field(object owner, string name)
    {
        return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
    }

    public static int FreePort()
    {
        using TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        return ((IPEndPoint)free.LocalEndpoint).Port;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Runtime.Frame();
    }

    public static void Until(Func<bool> done, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            Runtime.Frame();
            System.Threading.Thread.Sleep(1);
        }
        Assert.True(done());
    }
}
