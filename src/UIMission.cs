/*
 * Shows the current mission's title, description, progress and rewards, and lets the player claim
 * them or jump to where the mission is played. OnShow and FlyEffectEnd both call Refresh, which
 * rebuilds the panel from MissionManager. Claiming goes through OnClickMission: GetMissionRewards
 * grants each reward at once and queues it in UINewItem, then UINewItem.ShowItems opens the reward
 * popup with FlyEffectEnd as its callback. When that popup hides, FlyEffectEnd starts the next
 * mission, uploads user data and refreshes. The double button plays a rewarded video first and
 * then claims with every amount doubled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;


public class UIMission : UIWindow {

    private UILabel m_missionTitle;
    private UILabel m_missionContent;
    private UILabel m_missionDiscribe;
    private UniIcon m_missionIcon;

    /// <summary>
    /// Reward slot transforms Reward0 and Reward1 in index order; Refresh fills slot i from reward
    /// item i.
    /// </summary>
    private List<Transform> m_rewards = new List<Transform>();

    /// <summary>
    /// Reward set of the current mission, read from MissionManager in Refresh and again when
    /// claiming.
    /// </summary>
    private GameRewards m_missionRewards;

    private Transform m_reward0;
    private Transform m_reward1;

    /// <summary>
    /// Totals of gold and pet points given by the latest claim, doubled amounts included; zeroed
    /// before each claim and summed in GetMissionRewards.
    /// </summary>
    private int m_goldWhenGetReward = 0;
    private int m_CPWhenGetReward = 0;

    private UIButton m_okBtn;
    private UIButton m_cancelBtn;
    private UIButton m_doubleBtn;
    private Transform m_rewardTrans;
    private Transform m_missionFinishTrans;
    private Transform m_missionBoard;
    private UILabel m_finishContent;
    private UISprite m_background;

    /// <summary>
    /// Ad placement passed to CanPlayVideo and ShowVideo; it is assigned only for the JellyJam
    /// skin, so it stays null otherwise.
    /// </summary>
    private string videoId;

    public UIMission()
        : base()
    {

    }


    public override void OnCreate()
    {
        base.OnCreate();
        m_missionTitle = GetChildComponent<UILabel>("MissionTitle");
        m_missionContent = GetChildComponent<UILabel>("MissionContent");
        m_missionDiscribe = GetChildComponent<UILabel>("MissionDiscribe");
        m_missionIcon = GetChildComponent<UniIcon>("MissionIcon");
        m_okBtn = GetChildComponent<UIButton>("OKBtn");
        m_cancelBtn = GetChildComponent<UIButton>("CancelBtn");
        m_rewardTrans = GetChildComponent<Transform>("RewardBoard");
        m_missionFinishTrans = GetChildComponent<Transform>("MissionFinishPic");
        m_missionBoard = GetChildComponent<Transform>("MissionBoard");
        m_finishContent = GetChildComponent<UILabel>("FinishContent");
        m_background = GetChildComponent<UISprite>("Background");
        m_doubleBtn = GetChildComponent<UIButton>("DoubleBtn");
        // Exactly two reward slots are looked up, so Refresh can show at most two rewards.
        for (int i = 0; i < 2; i++)
        {
            Transform icon = GetChildComponent<Transform>("Reward" + i);
            m_rewards.Add(icon);
        }

        AddChildComponentMouseClick("CancelBtn", delegate()
        {
            LoginState.Instance.ClosePopUpWindow(true, false);
        });

        AddChildComponentMouseClick("OKBtn", delegate()
        { 
            OnClickMission(false);
        });

        // The doubled claim happens only in the ShowVideo callback, after the video finishes; when
        // no video can play, the click does nothing.
        AddChildComponentMouseClick("DoubleBtn", delegate()
        {
            if (GlobalVars.Ads.CanPlayVideo(videoId))
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Ads:MissionReward", null);
                    AnalyticsEvent.Custom("Ads:MissionReward", null);
                }
                GlobalVars.Ads.ShowVideo(delegate ()
                {
                    OnClickMission(true);
                }, videoId);
            }
        });
        if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
        {
            videoId = "mission";
        }
    }

    /// <summary>
    /// Handles OK and the video reward. There are three outcomes: no mission left closes the popup;
    /// a completed mission is claimed; an unfinished one opens the riddle retry window or schedules
    /// a jump to where it is played, then closes the popup.
    /// </summary>
    private void OnClickMission(bool isdouble = false)
    {
        if (!MissionManager.Instance.MissionAvailable())
        {
            LoginState.Instance.ClosePopUpWindow(true);
            return;
        }
        // Complete means progress at or above target, e.g. 10/10 or 12/10; the same test picks the
        // OK label in Refresh.
        if (MissionManager.Instance.GetCurMissionProgress() >= MissionManager.Instance.GetCurMissionTargetProgress())
        {
            // Claiming is refused offline: nothing is granted and the popup stays open.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                InGameNoticeManager.Instance.AddNotice(Localization.Get("NoticeNeedInternet"), 1.5f);
                return;
            }
            this.m_goldWhenGetReward = 0;
            this.m_CPWhenGetReward = 0;

            // Read again at claim time, so the grant uses MissionManager's current reward set
            // rather than the one cached by Refresh.
            m_missionRewards = MissionManager.Instance.GetCurMissionReward();
            GetMissionRewards(m_missionRewards,isdouble);

            if (GameEnviroment.Instance.EnableGA)
            {
                // The mission ID is zero-padded to three digits, so ID 7 sends the event
                // Mission:007.
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Mission:" + string.Format("{0:D3}", MissionManager.Instance.GetCurMissionID()), null);
            }

            ShowFlash();

            // Buttons stay disabled and the background collider is enlarged to 2048 by 2048 while
            // the reward popup runs; FlyEffectEnd restores both.
            m_okBtn.isEnabled = false;
            m_cancelBtn.isEnabled = false;
            m_background.GetComponent<BoxCollider>().size = new Vector3(2048, 2048, 0);

            // FlyEffectEnd is handed to UINewItem, which calls it from OnHide.
            UINewItem.ShowItems(FlyEffectEnd);
        }
        else
        {

            // Riddle missions are not navigated to; the player gets the retry window instead, and
            // this branch does not call ClosePopUpWindow.
            if (MissionManager.Instance.CurrentIsRiddleMission())
            {
                
                CameraEffectManager.Singleton.EndBlurRapid();
                LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIRiddleRetry>());
            }
            else
            {
                int stageNumber = 0;
                // stageNumber is filled through the out parameter and is used only for the Stage
                // target.
                var jumpto = MissionManager.Instance.GetCurMissionJumpTo(out stageNumber);
                if (jumpto != MissionManager.MissionJumpTo.None)
                {
                    // Navigation waits 0.3 seconds while the popup is closed right away below; the
                    // delegate captures jumpto and stageNumber.
                    Timer.AddDelayFunc(0.3f, delegate ()
                    {
                        if (jumpto == MissionManager.MissionJumpTo.Challenge)
                        {
                            HudManager.Instance.OnChallengeBtnClick();
                        }
                        else if (jumpto == MissionManager.MissionJumpTo.UserInfo)
                        {
                            HudManager.Instance.OnClickMyInfo();
                        }
                        else if (jumpto == MissionManager.MissionJumpTo.Stage)
                        {
                            // The stage is clicked only after the map has finished moving to it,
                            // through the callback.
                            MapController.Instance.MoveToStage(stageNumber, delegate () {
                                MapController.Instance.ClickStage(stageNumber);
                            });
                        }
                        else if (jumpto == MissionManager.MissionJumpTo.Social)
                        {
                            UIWindowManager.Singleton.GetUIWindow<UIAddFriend>().ShowAddFriendUI();
                        }
                    });
                }
                LoginState.Instance.ClosePopUpWindow(true);
            }
        }
    }

    /// <summary>
    /// Callback of the reward popup. It restores the buttons and sets the background collider back
    /// to the sprite's own size, moves MissionManager to the next mission, resets the button
    /// visuals, uploads user data, and then refreshes so the panel shows the new mission.
    /// </summary>
    private void FlyEffectEnd()
    {
        m_okBtn.isEnabled = true;
        m_cancelBtn.isEnabled = true;
        m_background.GetComponent<BoxCollider>().size = new Vector3(m_background.width, m_background.height, 0);
        MissionManager.Instance.StartNewMission();
        m_okBtn.SetState(UIButtonColor.State.Normal, false);
        m_cancelBtn.SetState(UIButtonColor.State.Normal, false);
        CloudLoginManager.Instance.UploadUserData(null, null);
        Refresh();
    }

    private void ShowFlash()
    {
    }

    /// <summary>
    /// Grants every reward item right away and mirrors it into UINewItem's pending list. Each
    /// amount is Value times rate, e.g. 50 gold doubled gives 100 to PaymentManager, UINewItem and
    /// analytics alike. Types other than Gold, PetPoint and Item are skipped.
    /// </summary>
    private void GetMissionRewards(GameRewards reward,bool isDouble = false)
    {
        int rate = 1;
        if(isDouble)
        {
            rate = 2;
        }
        foreach (GameRewards.RewardValue rewardValue in reward.Items)
        {
            if (rewardValue.Type == GameRewardType.Gold)
            {
                this.m_goldWhenGetReward += rewardValue.Value * rate;
                PaymentManager.CoinsEvent = "Mission";
                PaymentManager.GetInstance().AddCoins(rewardValue.Value * rate, true);
                UINewItem.AppendGold(rewardValue.Value * rate);
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", rewardValue.Value * rate, "Mission", "Mission" + MissionManager.Instance.GetCurMissionID(), null);
                }
                TDGAVirtualCurrency.OnReward(rewardValue.Value * rate, "Mission");

            }
            else if (rewardValue.Type == GameRewardType.PetPoint)
            {
              
                this.m_CPWhenGetReward += rewardValue.Value * rate;
                PetManager.Singleton.AddPetPoint(rewardValue.Value * rate);
                UINewItem.AppendPetPoint(rewardValue.Value * rate);
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "PetPoint", rewardValue.Value * rate, "Mission", "Mission" + MissionManager.Instance.GetCurMissionID(), null);
                }

            }
            else if(rewardValue.Type == GameRewardType.Item)
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    // The resource name is the item's enum name with underscores removed, e.g.
                    // Item_InfiniteHeart becomes ItemInfiniteHeart.
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, rewardValue.ItemId.ToString().Replace("_",string.Empty), rewardValue.Value * rate, "Mission", "Mission" + MissionManager.Instance.GetCurMissionID(), null);
                }
                GameUserItemManager.ItemEvent = "Mission";
                GameUserItemManager.Instance.AddItem(rewardValue.ItemId, rewardValue.Value * rate, rewardValue.TimeLimit);
                UINewItem.AppendItem(rewardValue.ItemId, rewardValue.Value * rate, rewardValue.TimeLimit);
            }

        }
       
    }

    /// <summary>
    /// Rebuilds the panel from MissionManager. With no mission left it shows the finished texts and
    /// hides the board and rewards; otherwise it fills in the texts, icon, reward slots and
    /// progress bar, and picks the OK label and double button from the mission state.
    /// </summary>
    private void Refresh()
    {
        UILabel okLabel = GetChildComponent<UILabel>("OKBtnLabel");
        if (!MissionManager.Instance.MissionAvailable())
        {
            m_missionTitle.text = Localization.Get("TxtMissionFinishedTitle");
            m_finishContent.text = Localization.Get("TxtMissionFinishedContent");
            m_missionDiscribe.text = Localization.Get("TxtMissionFinishedDiscribe");
            m_missionFinishTrans.gameObject.SetActive(true);
            okLabel.text = Localization.Get("UIMissionOKBtn");

            this.m_finishContent.gameObject.SetActive(true);
            m_missionBoard.gameObject.SetActive(false);
            m_rewardTrans.gameObject.SetActive(false);
        }
        else
        {
            m_missionTitle.text = MissionManager.Instance.GetCurMissionTitle();
            m_missionContent.text = MissionManager.Instance.GetCurMissionContent();
            m_missionDiscribe.text = MissionManager.Instance.GetCurMissionDiscribe();
            m_missionIcon.SetIcon(MissionManager.Instance.GetCurMissionIconName());

            m_missionRewards = MissionManager.Instance.GetCurMissionReward();

            m_missionFinishTrans.gameObject.SetActive(false);
            this.m_finishContent.gameObject.SetActive(false);
            m_rewardTrans.gameObject.SetActive(true);
            m_missionBoard.gameObject.SetActive(true);

            // The loop runs to the larger of the two counts so that every slot is visited: a slot
            // with a matching reward is shown and filled, a spare slot is hidden, and rewards
            // beyond the slot count are not shown. E.g. with 1 reward and 2 slots, Reward0 is
            // filled and Reward1 is hidden.
            int max = System.Math.Max(m_missionRewards.Items.Count, m_rewards.Count);
            for (int i = 0; i < max; i++)
            {
                if (i < m_missionRewards.Items.Count && i < m_rewards.Count)
                {
                    m_rewards[i].gameObject.SetActive(true);
                    RefreshReward(m_rewards[i], m_missionRewards.Items[i]);

                } else if (m_rewards.Count> i)
                {
                    m_rewards[i].gameObject.SetActive(false);
                }
            }
            // One reward moves the row to x 123 and two set it back to 0; any other count leaves
            // the last position.
            if (m_missionRewards.Items.Count == 1)
            {
                GetChildComponent<Transform>("RewardTrans").LocalPositionX(123);
            }
            else if (m_missionRewards.Items.Count == 2)
            {
                GetChildComponent<Transform>("RewardTrans").LocalPositionX(0);
            }

            UILabel progress = GetChildComponent<UILabel>("ProgressLabel");
            // The label reads progress/target, e.g. 3/10, and the bar fills to 3/10 = 0.3.
            progress.text = MissionManager.Instance.GetCurMissionProgress().ToString() + "/" + MissionManager.Instance.GetCurMissionTargetProgress();

            UISprite progressImage = GetChildComponent<UISprite>("ProgressBar");
            progressImage.fillAmount = (float)MissionManager.Instance.GetCurMissionProgress() / (float)MissionManager.Instance.GetCurMissionTargetProgress();

            // The double button is hidden first and shown again below only for a completed mission
            // whose video can play.
            if (m_doubleBtn != null)
            {
                m_doubleBtn.gameObject.SetActive(false);
            }

            // The OK animation is on by default and turned off only for an unfinished mission with
            // nothing to go to.
            m_okBtn.GetComponent<Animation>().enabled = true;

            if (MissionManager.Instance.GetCurMissionProgress() >= MissionManager.Instance.GetCurMissionTargetProgress())
            {
                okLabel.text = Localization.Get("UIMissionGetRewardBtn");
                if (m_doubleBtn != null)
                {
                    m_doubleBtn.gameObject.SetActive(GlobalVars.Ads.CanPlayVideo(videoId));
                }
            }
            else
            {
                // The stage number is discarded here, since only whether there is a target
                // matters. Riddle missions and missions with a target get the go-to label,
                // matching the branches in OnClickMission.
                if (!MissionManager.Instance.CurrentIsRiddleMission() && MissionManager.Instance.GetCurMissionJumpTo(out _) == MissionManager.MissionJumpTo.None)
                {
                    okLabel.text = Localization.Get("UIMissionOKBtn");
                    m_okBtn.GetComponent<Animation>().enabled = false;
                }
                else
                {
                    okLabel.text = Localization.Get("UIMissionGotoBtn");
                }
            }
        }
    }

    /// <summary>
    /// Refreshes on every show, so the panel reflects progress made since it was last open.
    /// </summary>
    public override void OnShow()
    {
        base.OnShow();

        Refresh();
    }

    /// <summary>
    /// Static and uses only its arguments, so it touches no window state. The TimeLimit sprite
    /// shows only for Item rewards with a positive TimeLimit.
    /// </summary>
    static public void RefreshReward(Transform trans, GameRewards.RewardValue rewardvalue)
    {
        UniIcon rewardIcon = UIToolkits.FindComponent<UniIcon>(trans, "RewardIcon");
        if (rewardvalue.Type == GameRewardType.Gold)
        {
            rewardIcon.SetIcon("UIBoard:Item_Coins");
            UIToolkits.FindComponent<UISprite>(trans, "TimeLimit").gameObject.SetActive(false);
        }
        if (rewardvalue.Type == GameRewardType.PetPoint)
        {
            rewardIcon.SetIcon("UIBoard:IconCP");
            UIToolkits.FindComponent<UISprite>(trans, "TimeLimit").gameObject.SetActive(false);
        }
        if (rewardvalue.Type == GameRewardType.Item)
        {

            // Infinite heart icons are picked by duration, e.g. TimeLimit 3 gives
            // UISingle:Item_InfiniteHeart_3; other items use their enum name.
            if (rewardvalue.ItemId == PurchasedItem.Item_InfiniteHeart)
            {
                rewardIcon.SetIcon("UISingle:" + rewardvalue.ItemId.ToString() + "_" + rewardvalue.TimeLimit);
            }
            else
            {
                rewardIcon.SetIcon("UISingle:" + rewardvalue.ItemId.ToString());
            }

            if (rewardvalue.TimeLimit > 0)
            {
                UIToolkits.FindComponent<UISprite>(trans, "TimeLimit").gameObject.SetActive(true);
            }
            else
            {
                UIToolkits.FindComponent<UISprite>(trans, "TimeLimit").gameObject.SetActive(false);
            }
        }
        UILabel label = UIToolkits.FindComponent<UILabel>(trans, "CountLabel");
        // The count shows the base Value, not a doubled amount.
        label.text = "x" + rewardvalue.Value.ToString();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

}
