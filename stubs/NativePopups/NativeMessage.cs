// Stand-in for the native popup plugin: the dialog is printed to the console and, with no one to
// tap it, its one button counts as pressed straight away.
using System;
using UnityEngine;

public enum MessageState { YES, NO, NEUTRAL }

public static class AndroidMessage
{
    public static event Action<MessageState> onMessagePopupComplete;

    internal static void Complete(MessageState state) { onMessagePopupComplete?.Invoke(state); }
}

public class NativeMessage
{
    public NativeMessage(string title, string message, string ok)
    {
        Debug.Log("[" + title + "] " + message + " (" + ok + ")");
        AndroidMessage.Complete(MessageState.YES);
    }
}
