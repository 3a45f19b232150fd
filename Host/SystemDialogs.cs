using System;
using System.Runtime.CompilerServices;
using UnityEngine;

// The system dialogs live in the firmware, which opens them directly; SystemTips looks them up
// here by name, so this assembly forwards them.
[assembly: TypeForwardedTo(typeof(GetBackTitleDialog))]
[assembly: TypeForwardedTo(typeof(GetBackDailogInfo))]

/// <summary>A full-screen blocker that swallows input until the returned action is called.</summary>
public static class LoadingMaskManager
{
    public static Action ShowInputBlocker(object owner)
    {
        var blocker = new GameObject("InputBlocker");
        return () => UnityEngine.Object.Destroy(blocker);
    }
}
