using System;

/// <summary>
/// The player's hearts: count, maximum, refill time and infinite-heart time.
/// </summary>
public static class HeartManager
{
    public static int HeartCount;
    public static int MaxHeartCount;

    /// <summary>When the last heart was refilled (UTC).</summary>
    public static DateTime GetHeartTime
    {
        get { throw new System.NotImplementedException(); }
    }

    public static void RefreshHeart()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Seconds between two refilled hearts.</summary>
    public static int GetHeartInterval()
    {
        throw new System.NotImplementedException();
    }

    public static bool IsFreeHeart()
    {
        throw new System.NotImplementedException();
    }

    public static string GetFreeHeartRestTimeStr()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Starts infinite hearts for the given hours.</summary>
    public static void StartFreeHeart(int hours)
    {
        throw new System.NotImplementedException();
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
            DB.SetInt("HeartCount", HeartCount);
            return true;
        }
        return GameUserItemManager.Instance.UseItem(PurchasedItem.Item_AddOneHeart, 1);
    }
}
