// Stand-in for the native share plug-in (NativeShare): each shared message is kept in order and logged, as if the share sheet had sent it.
using System.Collections.Generic;
using UnityEngine;

public static class NativeShare
{
    public static readonly List<string> SharedMessages = new List<string>();

    public static void Share(string message)
    {
        SharedMessages.Add(message);
        Debug.Log("Shared: " + message);
    }
}
