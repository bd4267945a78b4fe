// Host program: does the engine's part and no more. It builds the objects that the game's two
// scenes would hold, loads the first scene and drives frames. `--frames N` stops after N frames;
// `--open ShowSettingsWindow` (any UIController.Show... method without parameters) does what the
// menu button does once the game has started, and prints the windows that are then open;
// `--lan host` or `--lan join` plays a LAN match (LanPlayer) and stops in the frame it has ended.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        int frames = Array.IndexOf(args, "--frames") is int i && i >= 0 ? int.Parse(args[i + 1]) : -1;
        string open = Array.IndexOf(args, "--open") is int o && o >= 0 ? args[o + 1] : null;
        string lan = Array.IndexOf(args, "--lan") is int l && l >= 0 ? args[l + 1] : null;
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
            if (initRan && open != null && frame % 50 == 0)
            {
                if (open != "") typeof(UIController).GetMethod(open).Invoke(UIController.instance, null);
                open = "";
                Debug.Log("Open windows: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<ClosableWindowCtrl>().Select(w => w.name)));
            }
            if (initRan && lan != null && (frame % 50 == 0 || SceneController.instance.warEnded) && LanPlayer.Step(lan)) break;
            System.Threading.Thread.Sleep(1);
        }
    }
}
