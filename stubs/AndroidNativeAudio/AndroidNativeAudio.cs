// Stand-in for the Android native audio plugin's sound pool: sounds get ids on load and a play
// answers the id of a loaded sound; no device plays them.
using System.Collections.Generic;

public static class AndroidNativeAudio
{
    static readonly List<string> loaded = new List<string>();

    public static void makePool(int maxStreams) { loaded.Clear(); }

    public static int load(string audioFile, bool usePersistentDataPath)
    {
        loaded.Add(audioFile);
        return loaded.Count;
    }

    public static void unload(int fileID) { }

    public static void releasePool() { loaded.Clear(); }

    public static int play(int fileID, float leftVolume, float rightVolume, int priority, int loop, float rate)
    {
        return fileID <= loaded.Count ? fileID : 0;
    }
}
