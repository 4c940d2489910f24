using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The window that gives the chasing event's reward.
/// </summary>
public class UIChasingReward : UIWindow
{
    const int SlotCount = 4;
    List<GameRewards.RewardValue> m_rewards;

    public override void OnCreate()
    {
        AddChildComponentMouseClick("ClaimBtn", delegate
        {
            ChasingManager.Instance.SendRewards(m_rewards);
            m_rewards = null;
            MapController.Instance.RefreshChasingIcon();
            LoginState.Instance.ClosePopUpWindow(true, false);
        });
    }

    public override void OnShow()
    {
        // Picked once per reward, so that a window shown again over it does not pick anew.
        if (m_rewards == null)
        {
            m_rewards = ChasingManager.Instance.GetRewardItems();
        }
        for (int i = 0; i < SlotCount; i++)
        {
            Transform slot = GetChildComponent<Transform>("Reward" + (i + 1));
            slot.gameObject.SetActive(i < m_rewards.Count);
            if (i < m_rewards.Count)
            {
                UIMission.RefreshReward(slot, m_rewards[i]);
            }
        }
    }
}
