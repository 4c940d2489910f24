using System;
using UnityEngine;

/// <summary>
/// The game's shared run-time values: clocks, the current flow and stage, switches and services.
/// </summary>
public static class GlobalVars
{
    public static DateTime TimeNow
    {
        get { return DateTime.Now; }
    }

    public static DateTime TimeUtcNow
    {
        get { return DateTime.UtcNow; }
    }
}
