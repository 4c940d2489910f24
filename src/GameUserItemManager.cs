/// <summary>
/// The player's items: counts, time limits, use and gain.
/// </summary>
public class GameUserItemManager
{
    /// <summary>The kinds of item stock.</summary>
    public enum UserItemType
    {
        Normal,
    }

    /// <summary>One item's stock.</summary>
    public class UserItem
    {
        public int Count;
    }

    public static GameUserItemManager Instance;

    /// <summary>Where the next added items come from, for analytics.</summary>
    public static string ItemEvent;

    public int GetItemCount(PurchasedItem item)
    {
        throw new System.NotImplementedException();
    }

    public int GetItemCountByItemType(PurchasedItem item, UserItemType type)
    {
        throw new System.NotImplementedException();
    }

    public UserItem GetItem(PurchasedItem item)
    {
        throw new System.NotImplementedException();
    }

    public void AddItem(PurchasedItem item, int count, int timeLimit = 0)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Uses count of the item; false when the player has fewer.</summary>
    public bool UseItem(PurchasedItem item, int count)
    {
        throw new System.NotImplementedException();
    }
}
