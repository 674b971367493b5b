using System;
using System.Collections.Generic;
using UnityEngine;

namespace MildMayhem;

/// <summary>Rate-limited fault reporting for hook bodies. The per-tag 30s window keeps
/// frequently repeated faults from flooding the log.</summary>
internal static class Guard
{
    private static readonly Dictionary<string, float> Last = new Dictionary<string, float>();

    public static void Report(string tag, Exception e)
    {
        // Real time, so the window ignores timeScale.
        float now = Time.realtimeSinceStartup;
        float prev;
        // The first fault for a tag always logs. Repeats within 30 s are dropped without being
        // counted.
        if (Last.TryGetValue(tag, out prev) && now - prev < 30f) return;
        Last[tag] = now;
        Plugin.Log.LogWarning(tag + " failed: " + e.GetType().Name + " - " + e.Message + "\n" + e.StackTrace);
    }
}
