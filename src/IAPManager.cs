/// <summary>
/// The store back-end over the platform's in-app purchases.
/// </summary>
public class IAPManager : PayImplement
{
    public override void InitPayment()
    {
        throw new System.NotImplementedException();
    }

    public override PayImplementState GetInitState()
    {
        throw new System.NotImplementedException();
    }

    public override void AddProduct(string productId)
    {
        throw new System.NotImplementedException();
    }

    public override void AddSubscribe(string productId)
    {
        throw new System.NotImplementedException();
    }

    public override string GetProductPrice(string productId)
    {
        throw new System.NotImplementedException();
    }

    public override bool CheckSubscribe(string productId)
    {
        throw new System.NotImplementedException();
    }

    public override bool IsFreeTrial(string productId)
    {
        throw new System.NotImplementedException();
    }

    public override bool IsShowWaitUI()
    {
        throw new System.NotImplementedException();
    }

    public override void Purchase(string productId, PurchaseMethod method, string extra)
    {
        throw new System.NotImplementedException();
    }

    public override void RestorePurchases()
    {
        throw new System.NotImplementedException();
    }

    public override void RenewSubscriptions()
    {
        throw new System.NotImplementedException();
    }
}
