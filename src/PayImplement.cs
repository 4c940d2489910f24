/// <summary>
/// A store back-end: its products, their prices, purchases, restores and subscriptions.
/// </summary>
public abstract class PayImplement
{
    public abstract void InitPayment();

    public abstract PayImplementState GetInitState();

    public abstract void AddProduct(string productId);

    public abstract void AddSubscribe(string productId);

    /// <summary>The store's price text; "" while unknown.</summary>
    public abstract string GetProductPrice(string productId);

    public abstract bool CheckSubscribe(string productId);

    public abstract bool IsFreeTrial(string productId);

    public abstract bool IsShowWaitUI();

    public abstract void Purchase(string productId, PurchaseMethod method, string extra);

    public abstract void RestorePurchases();

    public abstract void RenewSubscriptions();
}
