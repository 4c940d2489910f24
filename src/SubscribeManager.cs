/// <summary>
/// The subscription: whether it is valid, its free trial and its daily rewards.
/// </summary>
public class SubscribeManager
{
    /// <summary>Where the subscribe window was opened from, for analytics.</summary>
    public enum SubscribeFrom
    {
        confirm_free_active,
    }

    public static SubscribeManager Instance;

    public SubscribeFrom subscribeFrom;
    public bool isClickReward;
    public bool HadSubscribe;
    public bool testModel;

    public bool SubscribeValidity()
    {
        throw new System.NotImplementedException();
    }

    public bool IsRewardItem()
    {
        throw new System.NotImplementedException();
    }

    public void OnSubscribeSuccess()
    {
        throw new System.NotImplementedException();
    }

    public void GetSubscribeReward()
    {
        throw new System.NotImplementedException();
    }
}
