using System;

/// <summary>
/// The items that work freely for a time (in hours) after they are gained; each one's end time
/// (UTC ticks) is kept in DB "ItemTimeLimit_" and its name.
/// </summary>
public class ItemTimeLimitManager
{
    public static ItemTimeLimitManager Instance;

    public ItemTimeLimitManager()
    {
        Instance = this;
    }

    /// <summary>Gives the item for the hours, added to any time that it still has.</summary>
    public void SetItemTimeLimit(PurchasedItem item, int hours)
    {
        DB.SetLong("ItemTimeLimit_" + item, (IsInTime(item) ? GetEndTime(item) : GlobalVars.TimeUtcNow).AddHours(hours).Ticks);
    }

    /// <summary>Whether the item's time is still running.</summary>
    public bool IsInTime(PurchasedItem item)
    {
        return GetEndTime(item) > GlobalVars.TimeUtcNow;
    }

    DateTime GetEndTime(PurchasedItem item)
    {
        return new DateTime(DB.GetLong("ItemTimeLimit_" + item), DateTimeKind.Utc);
    }
}
