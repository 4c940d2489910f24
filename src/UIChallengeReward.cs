/// <summary>
/// The window that gives a finished challenge's reward: shown while the reward is due, the coins are the player's.
/// </summary>
public class UIChallengeReward : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", () => LoginState.Instance.ClosePopUpWindow());
    }

    public override void OnShow()
    {
        base.OnShow();
        if (ChallengeManager.CanGetChallengeReward())
        {
            int coins = ChallengeManager.TakeChallengeReward();
            PaymentManager.CoinsEvent = "ChallengeReward";
            PaymentManager.GetInstance().AddCoins(coins);
            GetChildComponent<UILabel>("RewardTxt").text = coins.ToString();
        }
    }
}
