using System;

/// <summary>
/// The store: coin packs and gift bags.
/// </summary>
public class UIStore : UIWindow
{
    /// <summary>The store's tabs.</summary>
    public enum StoreTab
    {
        COIN,
    }

    /// <summary>Buys the gift bag of the given pay index; onSuccess runs once it is paid.</summary>
    public void BuyGiftBag(int giftId, Action onSuccess)
    {
        throw new System.NotImplementedException();
    }
}
