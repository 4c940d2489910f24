/*
 * Shows the collection event's progress and up to three reward slots from CollectionManager, keeps
 * the countdown label current every frame, and lets the player claim when the manager reports the
 * reward as claimable. OnShow reads every value from the manager afresh. After a claim it is
 * simply called again while the event is still active. Otherwise the pop-up closes and the HUD's
 * side menu is redrawn.
 */
using UnityEngine;

/// <summary>
/// The collection event's window: the pieces collected and the reward tiers.
/// </summary>
public class UICollectionInfo : UIWindow
{
    const int SlotCount = 3;
    UILabel m_countDown;

    public override void OnCreate()
    {
        m_countDown = GetChildComponent<UILabel>("LabelCountDown");
        AddChildComponentMouseClick("CloseBtn", delegate
        {
            LoginState.Instance.ClosePopUpWindow(true, false);
        });
        AddChildComponentMouseClick("ClaimBtn", OnClaimClick);
    }

    public override void OnShow()
    {
        CollectionManager manager = CollectionManager.Instance;
        GetChildComponent<UISprite>("CollectIcon").spriteName = manager.GetCollectionIcon();
        GetChildComponent<UISprite>("RewardIcon").spriteName = manager.GetRewardIcon();
        // The slider is capped at 1, so a count past the goal does not overfill it, while the
        // label below still shows the raw count, such as 12/10.
        GetChildComponent<UISlider>("CollectSlider").value = Mathf.Min(1f, manager.GetCollectProcess());
        GetChildComponent<UILabel>("LabelProgress").text = manager.CollectCount + "/" + manager.GetRweardNeedCount();
        var rewards = manager.GetRewardItems();
        for (int i = 0; i < SlotCount; i++)
        {
            Transform slot = GetChildComponent<Transform>("Reward" + (i + 1));
            // Slots past the reward count are hidden, and rewards beyond the third are not shown.
            slot.gameObject.SetActive(i < rewards.Count);
            if (i < rewards.Count)
            {
                UIMission.RefreshReward(slot, rewards[i]);
            }
        }
        GetChildComponent<UIButton>("ClaimBtn").isEnabled = manager.CheckRewardState();
    }

    public override void OnUpdate()
    {
        m_countDown.text = StringHelper.GetTimeCountDownString(CollectionManager.Instance.GetActiveCountDown());
    }

    void OnClaimClick()
    {
        CollectionManager manager = CollectionManager.Instance;
        manager.SendRewards(manager.GetRewardItems());
        manager.ChangeRewardState();
        // isActive is read after the claim. An event still running redraws with the manager's new
        // values, and one that has ended closes the window instead.
        if (manager.isActive)
        {
            OnShow();
        }
        else
        {
            LoginState.Instance.ClosePopUpWindow(true, false);
            HudManager.Instance.RefreshLeftOrRightMenu();
        }
    }
}
