using System.Linq;

/// <summary>
/// The pop-up that shows and gives unlocked rewards: OKBtn grants them through the HUD's reward fly.
/// </summary>
public class UIUnlockItem : UIWindow
{
    GameRewards m_rewards;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", () =>
        {
            HudManager.Instance.PlayFlyRewards(m_rewards, GetChildComponent<UnityEngine.Transform>("OKBtn"));
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
        });
    }

    public void SetRewards(GameRewards rewards)
    {
        m_rewards = rewards;
        GetChildComponent<UILabel>("RewardTxt").text = string.Join(", ", rewards.Items.Select(r =>
            (r.Type == GameRewardType.Item ? r.ItemId.ToString() : r.Type.ToString()) + " x" + r.Value));
    }
}
