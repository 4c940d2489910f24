using System;

/// <summary>
/// The player's hearts, kept in DB: the count and its maximum, one heart refilled per interval since
/// the saved refill time, and infinite hearts until a saved time.
/// </summary>
public static class HeartManager
{
    const int DefaultMaxHeartCount = 5;
    const int HeartInterval = 1800;

    /// <summary>The hearts; a new player has the maximum. Spending from full starts the refill clock.</summary>
    public static int HeartCount
    {
        get { return DB.GetInt("HeartCount", MaxHeartCount); }
        set
        {
            if (value < MaxHeartCount && HeartCount >= MaxHeartCount)
            {
                DB.SetLong("HeartTime", GlobalVars.TimeUtcNow.Ticks);
            }
            DB.SetInt("HeartCount", value);
            if (value < MaxHeartCount && NotificationManager.Singleton != null)
            {
                NotificationManager.Singleton.AddNotification("HeartFull", "NoticeHeartFull", GetHeartTime.AddSeconds((MaxHeartCount - value) * HeartInterval).ToLocalTime());
            }
        }
    }

    public static int MaxHeartCount
    {
        get { return DB.GetInt("MaxHeartCount", DefaultMaxHeartCount); }
        set { DB.SetInt("MaxHeartCount", value); }
    }

    /// <summary>When the last heart was refilled (UTC); now, from when none was recorded.</summary>
    public static DateTime GetHeartTime
    {
        get
        {
            if (!DB.HasKey("HeartTime"))
            {
                DB.SetLong("HeartTime", GlobalVars.TimeUtcNow.Ticks);
            }
            return new DateTime(DB.GetLong("HeartTime"), DateTimeKind.Utc);
        }
    }

    /// <summary>Adds the hearts refilled since the last refill time, up to the maximum.</summary>
    public static void RefreshHeart()
    {
        int count = HeartCount;
        int refilled = (int)((GlobalVars.TimeUtcNow - GetHeartTime).TotalSeconds / HeartInterval);
        if (count < MaxHeartCount && refilled > 0)
        {
            DB.SetLong("HeartTime", GetHeartTime.AddSeconds(refilled * HeartInterval).Ticks);
            HeartCount = Math.Min(MaxHeartCount, count + refilled);
        }
    }

    /// <summary>Seconds between two refilled hearts.</summary>
    public static int GetHeartInterval()
    {
        return HeartInterval;
    }

    public static bool IsFreeHeart()
    {
        return FreeHeartEnd > GlobalVars.TimeUtcNow;
    }

    public static string GetFreeHeartRestTimeStr()
    {
        return StringHelper.GetTimeCountDownString(FreeHeartEnd - GlobalVars.TimeUtcNow);
    }

    /// <summary>Starts infinite hearts for the given hours, or adds them to those running.</summary>
    public static void StartFreeHeart(int hours)
    {
        DB.SetLong("FreeHeartEnd", (IsFreeHeart() ? FreeHeartEnd : GlobalVars.TimeUtcNow).AddHours(hours).Ticks);
    }

    static DateTime FreeHeartEnd
    {
        get { return new DateTime(DB.GetLong("FreeHeartEnd"), DateTimeKind.Utc); }
    }

    /// <summary>
    /// Takes what playing a stage costs: nothing during free hearts, else a heart, else an
    /// Item_AddOneHeart; false when the player has none.
    /// </summary>
    public static bool UseHeart()
    {
        RefreshHeart();
        if (IsFreeHeart())
        {
            return true;
        }
        if (HeartCount > 0)
        {
            HeartCount--;
            return true;
        }
        return GameUserItemManager.Instance.UseItem(PurchasedItem.Item_AddOneHeart, 1);
    }
}
