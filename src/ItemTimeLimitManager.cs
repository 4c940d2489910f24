/// <summary>
/// The items that work for a time (in hours) after they are gained.
/// </summary>
public class ItemTimeLimitManager
{
    public static ItemTimeLimitManager Instance;

    public void SetItemTimeLimit(PurchasedItem item, int hours)
    {
        throw new System.NotImplementedException();
    }
}
