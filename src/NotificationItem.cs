using System;

/// <summary>
/// A local notification that the game has scheduled and shows on the map when it is due.
/// </summary>
public class NotificationItem
{
    /// <summary>What it is about; a newer notification replaces an older one of the same key.</summary>
    public string Key;
    /// <summary>Its text, localized.</summary>
    public string Text;
    /// <summary>When it is due (local time).</summary>
    public DateTime Time;
}
