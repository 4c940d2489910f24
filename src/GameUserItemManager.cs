using GameAnalyticsSDK.Wrapper;

/// <summary>
/// The player's items: counts kept in DB "Item_" and the item's name, and items with a time limit
/// (ItemTimeLimitManager) that work freely until they expire.
/// </summary>
public class GameUserItemManager
{
    /// <summary>The kinds of item stock: counted, or free for a time.</summary>
    public enum UserItemType
    {
        Normal,
        TimeLimit,
    }

    /// <summary>One item's stock.</summary>
    public class UserItem
    {
        public int Count;
    }

    public static GameUserItemManager Instance;

    /// <summary>Where the next added items come from, for analytics.</summary>
    public static string ItemEvent;

    public GameUserItemManager()
    {
        Instance = this;
    }

    /// <summary>The counted stock, plus one while the item's time runs.</summary>
    public int GetItemCount(PurchasedItem item)
    {
        return GetItemCountByItemType(item, UserItemType.Normal) + GetItemCountByItemType(item, UserItemType.TimeLimit);
    }

    public int GetItemCountByItemType(PurchasedItem item, UserItemType type)
    {
        if (type == UserItemType.TimeLimit)
        {
            return ItemTimeLimitManager.Instance.IsInTime(item) ? 1 : 0;
        }
        return DB.GetInt("Item_" + item);
    }

    public UserItem GetItem(PurchasedItem item)
    {
        return new UserItem { Count = GetItemCount(item) };
    }

    /// <summary>
    /// Adds count of the item; with a time limit (hours) the item works freely for count times that time instead.
    /// Infinite hearts are always a time: HeartManager's free hearts for count times timeLimit hours.
    /// </summary>
    public void AddItem(PurchasedItem item, int count, int timeLimit = 0)
    {
        if (item == PurchasedItem.Item_InfiniteHeart)
        {
            HeartManager.StartFreeHeart(timeLimit * count);
        }
        else if (timeLimit > 0)
        {
            ItemTimeLimitManager.Instance.SetItemTimeLimit(item, timeLimit * count);
        }
        else
        {
            DB.SetInt("Item_" + item, DB.GetInt("Item_" + item) + count);
        }
        if (GameEnviroment.Instance.EnableGA)
        {
            GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, item.ToString(), count, "Item", ItemEvent ?? "Unknown");
        }
    }

    /// <summary>Uses count of the item (nothing is spent while its time runs); false when the player has fewer.</summary>
    public bool UseItem(PurchasedItem item, int count)
    {
        if (ItemTimeLimitManager.Instance.IsInTime(item))
        {
            return true;
        }
        int stock = DB.GetInt("Item_" + item);
        if (stock < count)
        {
            return false;
        }
        DB.SetInt("Item_" + item, stock - count);
        return true;
    }
}
