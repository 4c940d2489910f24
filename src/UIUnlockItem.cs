/// <summary>
/// The pop-up that shows and gives unlocked rewards.
/// </summary>
public class UIUnlockItem : UIWindow
{
    public void SetRewards(GameRewards rewards)
    {
        throw new System.NotImplementedException();
    }
}
