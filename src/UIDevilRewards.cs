/*
 * Shows the rewards for the current hard stage, grants them, then offers one rewarded video that
 * grants the same rewards again. OnShow loads the stage's reward list into up to two slots and
 * caches whether an ad is ready. The next-level button runs GetReward, which credits the rewards
 * through GetRewards and plays fly animations. An animation callback or a timer then calls
 * RefreshVideoBtn, which either swaps in the double and close buttons or opens the retry window.
 * The ad's completion callback sets m_hasWatchVideo, so the second grant ends in the retry window.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;
using UnityEngine.Analytics;

public class UIDevilRewards : UIWindow
{
    private UIButton m_nextLevelBtn;
    private UIButton m_doubleBtn;
    private UIButton m_closeBtn;
    /// <summary>
    /// Running totals of gold and pet points granted since the last OnShow, used as the amounts the
    /// fly effects show; a grant after the video adds onto the first.
    /// </summary>
    private int m_goldWhenGetReward;
    private int m_CPWhenGetReward;

    HardStage m_hardStage;
    List<Transform> m_rewards = new List<Transform>();
    /// <summary>
    /// Ad readiness cached by OnShow; RefreshVideoBtn reads this value rather than asking the ad
    /// system again.
    /// </summary>
    bool m_hasVideo;
    /// <summary>
    /// Set by the ad callback; once true, RefreshVideoBtn skips the offer and opens the retry
    /// window.
    /// </summary>
    bool m_hasWatchVideo;
    /// <summary>
    /// Stays empty unless the JellyJam skin is active; passed as the placement id to every ad check
    /// and show call.
    /// </summary>
    string videoId = string.Empty;

    public override void OnCreate()
    {
        base.OnCreate();
        // Slots are found by the names Reward0 and Reward1, so the panel holds at most two
        // rewards.
        for (int i = 0; i < 2; i++)
        {
            m_rewards.Add(this.GetChildComponent<Transform>("Reward" + i));
        }
        m_nextLevelBtn = this.GetChildComponent<UIButton>("NextLevelBtn");
        m_doubleBtn = this.GetChildComponent<UIButton>("DoubleBtn");
        m_closeBtn = this.GetChildComponent<UIButton>("CloseBtn");
        AddChildComponentMouseClick("CloseBtn", () =>
        {
            GameState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIRetry>());
            // The ad-close event is logged only while the double button is visible, that is, when
            // the player leaves without taking the video.
            if (m_doubleBtn != null && m_doubleBtn.gameObject.activeSelf && GameEnviroment.Instance.EnableGA)
                GA_Wrapper.AddDesignEvent("DevilLevelReward:AdsClose", null);
        });
        AddChildComponentMouseClick("NextLevelBtn", () =>
        {
            OnNormalReward();
        });
        AddChildComponentMouseClick("DoubleBtn", () =>
        {
            OnDoubleReward();
        });
        if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
        {
            videoId = "hardLevelReward";
        }
    }
    public override void OnShow()
    {
        base.OnShow();
        if (GameEnviroment.Instance.EnableGA)
        {
            GA_Wrapper.AddDesignEvent("UI:DevilLevelReward", null);
            AnalyticsEvent.Custom("UI:DevilLevelReward");
        }
        m_nextLevelBtn.isEnabled = true;
        // Each show offers its own video and counts its own totals.
        m_hasWatchVideo = false;
        m_goldWhenGetReward = 0;
        m_CPWhenGetReward = 0;
        m_closeBtn.gameObject.SetActive(false);
        m_hardStage = CapsConfig.GetHardStage(GlobalVars.CurStageNum);
        // Looping to the larger count lets one pass both fill and hide slots: with one reward and
        // two slots, slot 0 is filled and slot 1 hidden; with three rewards, the third matches no
        // slot and is not shown.
        int count = Math.Max(m_hardStage.Rewards.Items.Count, m_rewards.Count);
        for (int i = 0; i < count; i++)
        {
            if (i < m_rewards.Count && i < m_hardStage.Rewards.Items.Count)
            {
                m_rewards[i].gameObject.SetActive(true);
                UIMission.RefreshReward(m_rewards[i], m_hardStage.Rewards.Items[i]);
                if (m_hardStage.Rewards.Items[i].Type == GameRewardType.Item)
                {
                    UILabel itemName = UIToolkits.FindComponent<UILabel>(m_rewards[i], "ItemName");
                    itemName.text = Localization.Get("ItemName" + TypeExtend.ToInt(m_hardStage.Rewards.Items[i].ItemId));
                }
                else if (m_hardStage.Rewards.Items[i].Type == GameRewardType.Gold)
                {
                    UILabel itemName = UIToolkits.FindComponent<UILabel>(m_rewards[i], "ItemName");
                    itemName.text = Localization.Get("TxtGold");
                }
            }
            else if (m_rewards.Count > i)
            {
                m_rewards[i].gameObject.SetActive(false);
            }
        }
        // The container moves to x 123 for a single reward and to 0 for two; any other count
        // leaves its position unchanged.
        if (m_hardStage.Rewards.Items.Count == 1)
        {
            UI_Extensions.LocalPositionX(this.GetChildComponent<Transform>("RewardTrans"), 123f);
        }
        else if (m_hardStage.Rewards.Items.Count == 2)
        {
            UI_Extensions.LocalPositionX(this.GetChildComponent<Transform>("RewardTrans"), 0f);
        }

        // Checked once per show; the double button itself appears only after the first grant.
        m_hasVideo = GlobalVars.Ads.IsGiftAdAvailable(videoId);

        UI_Extensions.LocalPositionX(m_nextLevelBtn.transform, 0f);
        m_nextLevelBtn.gameObject.SetActive(true);
        if (m_doubleBtn != null)
        {
            // Kept hidden until the first grant's animations finish and RefreshVideoBtn decides
            // what to offer.
            m_doubleBtn.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogError("缺少Double按钮!");
        }
    }
    /// <summary>
    /// Runs once per grant, either from the first item's fly animation or from a 1.5 second timer.
    /// </summary>
    private void RefreshVideoBtn()
    {
        if (m_hasVideo && !m_hasWatchVideo)
        {
            m_closeBtn.gameObject.SetActive(true);
            m_doubleBtn.gameObject.SetActive(true);
            m_nextLevelBtn.gameObject.SetActive(false);
            UI_Extensions.LocalPositionX(m_doubleBtn.transform, 0f);
            m_doubleBtn.isEnabled = true;

            UIToolkits.FindComponent<UILabel>(m_doubleBtn.transform).text = "FREE";
        }
        else
        {
            GameState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIRetry>());
        }
    }
    void GetRewards(GameRewards reward)
    {
        foreach (var grv in reward.Items)
        {
            // Copied into a local so each delayed lambda below credits this item's own value.
            GameRewards.RewardValue rewardvalue = grv;
            if (grv.Type == GameRewardType.Gold)
            {
                m_goldWhenGetReward += rewardvalue.Value;
                // Gold and pet points are credited one second later, while items are added at once
                // below; the totals rise immediately so GetReward can show them.
                Timer.AddDelayFunc(1f, () =>
                {
                    PaymentManager.CoinsEvent = "HardLevel";
                    PaymentManager.GetInstance().AddCoins(rewardvalue.Value, true);
                    if (GameEnviroment.Instance.EnableGA)
                        GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, "Coins", rewardvalue.Value, "DevilStage", "DevilStage" + GlobalVars.CurStageNum.ToString(), null);
                });
            }
            else if (grv.Type == GameRewardType.PetPoint)
            {
                m_CPWhenGetReward += rewardvalue.Value;
                Timer.AddDelayFunc(1f, () =>
                {
                    PetManager.Singleton.AddPetPoint(rewardvalue.Value);
                    if (GameEnviroment.Instance.EnableGA)
                        GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, "PetPoint", rewardvalue.Value, "DevilStage", "DevilStage" + GlobalVars.CurStageNum.ToString(), null); 
                });
            }
            else if (grv.Type == GameRewardType.Item)
            {
                if (GameEnviroment.Instance.EnableGA)
                GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, grv.ItemId.ToString().Replace("_", string.Empty), rewardvalue.Value, "DevilStage", "DevilStage" + GlobalVars.CurStageNum.ToString(), null);
                GameUserItemManager.ItemEvent = "HardLevel";
                GameUserItemManager.Instance.AddItem(grv.ItemId, rewardvalue.Value, grv.TimeLimit);
            }
        }
    }
    public override void OnCloseWindow()
    {
        base.OnCloseWindow();
    }

    void OnNormalReward()
    {
        GetReward();
    }
    void OnDoubleReward()
    {
        if (GameEnviroment.Instance.EnableGA)
        {
            GA_Wrapper.AddDesignEvent("Ads:DevilLevelReward", null);
            AnalyticsEvent.Custom("Ads:DevilLevelReward");
        }
        // Availability is checked again here; if no ad is ready, the click does nothing and the
        // double button stays enabled.
        if (GlobalVars.Ads.IsGiftAdAvailable(videoId))
        {
            GlobalVars.Ads.ShowGiftAd(() =>
            {
                // Setting this before GetReward makes the grant's closing RefreshVideoBtn open the
                // retry window instead of offering another video.
                m_hasWatchVideo = true;
                GetReward();
            }, videoId);
        }
    }
    void GetReward()
    {
        // Both buttons are disabled so further clicks cannot start another grant while the
        // animations run.
        m_nextLevelBtn.isEnabled = false;
        m_doubleBtn.isEnabled = false;
        bool hasPlayedParticle = false;
        GetRewards(m_hardStage.Rewards);
        for (int i = 0; i < m_rewards.Count && i < m_hardStage.Rewards.Items.Count; i++)
        {
            if (m_hardStage.Rewards.Items[i].Type == GameRewardType.Item)
            {
                // Only the first item's fly animation carries the callback, so RefreshVideoBtn
                // runs once however many items there are.
                Action cb = null;
                if (!hasPlayedParticle)
                {
                    cb = RefreshVideoBtn;
                }

                HudManager.Instance.PlayFlyItem(m_hardStage.Rewards.Items[i].ItemId,
                                                m_rewards[i],
                                                m_hardStage.Rewards.Items[i].Value,
                                                cb);
                hasPlayedParticle = true;
            }
            else if (m_hardStage.Rewards.Items[i].Type == GameRewardType.PetPoint)
            {
                // The running total is shown, so for a 20-point reward the second grant after the
                // video shows 40.
                HudManager.Instance.PlayFlyEffect(HudFlyEffect.PetPoint,
                                                m_rewards[i],
                                                m_CPWhenGetReward);
            }
            else if (m_hardStage.Rewards.Items[i].Type == GameRewardType.Gold)
            {
                HudManager.Instance.PlayFlyEffect(HudFlyEffect.Gold, m_rewards[i], m_goldWhenGetReward);
            }

        }

        // With no item reward there is no animation callback, so a timer calls RefreshVideoBtn
        // instead.
        if (!hasPlayedParticle)
        {
            Timer.AddDelayFunc(1.5f, () =>
            {
                RefreshVideoBtn();
            });
        }
    }
}
