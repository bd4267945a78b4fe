// Host program: does the engine's part and no more. It builds the objects that the game's two
// scenes would hold, loads the first scene and drives frames. `--frames N` stops after N frames.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        int frames = Array.IndexOf(args, "--frames") is int i && i >= 0 ? int.Parse(args[i + 1]) : -1;
        Scenes.Register();
        SceneManager.LoadScene(Scenes.First);
        bool initRan = false;
        for (int frame = 0; frames < 0 || frame < frames; frame++)
        {
            Runtime.Frame();
            if (!initRan && SceneController.instance != null && SceneController.instance.timeJobs != null)
            {
                initRan = true;
                Debug.Log("SceneController.Init ran");
            }
            System.Threading.Thread.Sleep(1);
        }
    }
}
