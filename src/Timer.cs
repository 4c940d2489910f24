using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game clock since start-up and one-shot delayed calls; Update runs each frame and calls what is due.
/// </summary>
public static class Timer
{
    static List<KeyValuePair<float, Action>> m_delayFuncs = new List<KeyValuePair<float, Action>>();

    public static float GetSysTimeSinceStartUp()
    {
        return Time.realtimeSinceStartup;
    }

    /// <summary>Calls func once, delay seconds from now. A null func is ignored.</summary>
    public static void AddDelayFunc(float delay, Action func)
    {
        if (func != null)
        {
            m_delayFuncs.Add(new KeyValuePair<float, Action>(GetSysTimeSinceStartUp() + delay, func));
        }
    }

    public static void Update()
    {
        float now = GetSysTimeSinceStartUp();
        List<KeyValuePair<float, Action>> due = m_delayFuncs.FindAll(f => f.Key <= now);
        m_delayFuncs.RemoveAll(f => f.Key <= now);
        foreach (var func in due)
        {
            try
            {
                func.Value();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
