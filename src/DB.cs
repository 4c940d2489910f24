using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's saved data, kept in PlayerPrefs. A missing key reads as the given default (0 for ints).
/// Longs, dates and int arrays are kept as text.
/// </summary>
public static class DB
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static long GetLong(string key, long defaultValue = 0)
    {
        long value;
        return long.TryParse(PlayerPrefs.GetString(key, ""), out value) ? value : defaultValue;
    }

    public static void SetLong(string key, long value)
    {
        PlayerPrefs.SetString(key, value.ToString());
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    /// <summary>A date saved as text in the invariant culture, so that a change of the device's language keeps it readable.</summary>
    public static DateTime GetDateTime(string key, DateTime defaultValue)
    {
        return Convert.ToDateTime(PlayerPrefs.GetString(key, Convert.ToString(defaultValue, CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
    }

    public static void SetDateTime(string key, DateTime value)
    {
        PlayerPrefs.SetString(key, Convert.ToString(value, CultureInfo.InvariantCulture));
    }

    /// <summary>An int array saved as comma-separated text; a missing key gives an empty array.</summary>
    public static int[] GetIntArray(string key)
    {
        string text = PlayerPrefs.GetString(key, "");
        return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.ToInt()).ToArray();
    }

    public static void SetIntArray(string key, int[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values));
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
