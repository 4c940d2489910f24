using System.IO;
using UnityEngine;
using UnityEngine.Analytics;

public class UIDailyRewards : UIWindow
{
    UILabel m_okBtnLabel;
    UIButton m_closeBtn;
    UIButton m_okBtn;
    UIButton m_doubleBtn;

    class RewardData
    {
        public int day;
        public GameRewards Rewards;
    }

    RewardData[] m_dailyRewards = new RewardData[7];
    Transform[] m_dailyRewardsTrans = new Transform[7];

    private string videoId = string.Empty;

    public override void OnCreate()
    {
        base.OnCreate();
        for (int i = 0; i < 7; ++i)
        {
            m_dailyRewardsTrans[i] = GetChildComponent<Transform>("Day" + (i + 1) + "Board");
        }
        m_okBtnLabel = GetChildComponent<UILabel>("OKText");
        m_okBtn = GetChildComponent<UIButton>("OKBtn");
        m_closeBtn = GetChildComponent<UIButton>("CloseBtn");
        m_doubleBtn = GetChildComponent<UIButton>("WatchVideo");

        AddChildComponentMouseClick("OKBtn", () =>
        {
            bool canGetThisDay = LocalUser.Current.CanGetDailyReward(out _);
            if (canGetThisDay)
            {
                m_okBtn.isEnabled = false;
                GetDailyReward();
            }
            else
            {
                LoginState.Instance.ClosePopUpWindow();
            }
        });

        AddChildComponentMouseClick("WatchVideo", () =>
        {
            m_doubleBtn.isEnabled = false;

            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Ads:DailyReward");
                AnalyticsEvent.Custom("Ads:DailyReward");
            }

            GlobalVars.Ads.ShowGiftAd(() =>
            {
                GetDailyReward();
            }, videoId);
        });

        AddChildComponentMouseClick("CloseBtn", () =>
        {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
            if (GlobalVars.Ads.IsGiftAdAvailable(videoId) && DB.GetInt("VideoDaily") == 0)
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("DailyRewards:AdsClose");
                }
            }
        });
        if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
        {
            videoId = "dailyReward";
        }

        string text = ResourceManager.Singleton.LoadTextFile("DailyRewards");
        if (text != string.Empty)
        {
            using (StringReader sr = new StringReader(text))
            {
                // Read first line.
                string line = sr.ReadLine();
                while (line != null)
                {
                    // Comment.
                    if (line.StartsWith("//"))
                    {
                        line = sr.ReadLine();
                        continue;
                    }

                    if (string.IsNullOrEmpty(line))
                    {
                        line = sr.ReadLine();
                        continue;
                    }

                    // Read line.
                    string[] info = line.Split(new string[] { "\t", " " }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (info.Length > 0)
                    {
                        RewardData reward = new RewardData();
                        int day = System.Convert.ToInt32(info[0]);
                        reward.day = day;
                        reward.Rewards = CapsConfig.TranslateStrToRewards(info[1]);
                        m_dailyRewards[day - 1] = reward;
                    }
                    line = sr.ReadLine();
                }
            }
        }
    }

    void GetDailyReward()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InGameNoticeManager.Instance.AddNotice(Localization.Get("NoticeNeedInternet"));
            m_okBtn.isEnabled = true;
            return;
        }
        int rewardedDay = 0;
        // 检查是否可以直接领取
        bool canGetThisDay = LocalUser.Current.CanGetDailyReward(out rewardedDay);
        int rewardDayIndex = rewardedDay % 7;
        if (canGetThisDay)
        {
            DB.SetInt("VideoDaily", 0);
            // 刚开始的玩家轻量化
            if (rewardDayIndex == 0 && GlobalVars.PlayDays > 0)
            {
                LocalUser.Current.ChangeHardScore(HardScores.LightUser);
            }

            if(GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("DailyRewards:Day" + rewardDayIndex);
            }

            if (rewardDayIndex >= 2)
            {
                if (GameEnviroment.Instance.CurSkin == SkinName.CandyWorld)
                {
                    Adjust.Instance.TrackEvent("ADJUST_EVENT_TOKEN_DAILY_REWARD");
                }
                else if (GameEnviroment.Instance.CurSkin == SkinName.FishCrush)
                {
                    Adjust.Instance.TrackEvent("ADJUST_EVENT_TOKEN_FIRST_DAILY_REWARD");
                }
            }
        }
        else
        {
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("DailyRewards:AdsDay" + rewardDayIndex);
            }
#if !UNITY_EDITOR
            DB.SetInt("VideoDaily", 1);
#endif
        }

        m_closeBtn.isEnabled = false;

        // 发放奖励
        Transform rewardTrans = m_dailyRewardsTrans[rewardDayIndex];
        GameRewards.RewardValue rewardValue = m_dailyRewards[rewardDayIndex].Rewards.Items[0];
        if (rewardValue.Type == GameRewardType.Item)
        {
            GameUserItemManager.ItemEvent = "Daily";
            GameUserItemManager.Instance.AddItem(rewardValue.ItemId, rewardValue.Value, rewardValue.TimeLimit);
            if(GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(
                    GameAnalyticsSDK.GAResourceFlowType.Source,
                    rewardValue.ItemId.ToString().Replace("_", string.Empty),
                    rewardValue.Value,
                    "DailyRewards",
                    "Day" + rewardedDay);
            }

            HudManager.Instance.PlayFlyItem(rewardValue.ItemId, rewardTrans, rewardValue.Value, () =>
            {
                if (DB.GetInt("VideoDaily") == 0)
                {
                    if (GlobalVars.Ads.IsGiftAdAvailable(videoId))
                    {
                        m_closeBtn.gameObject.SetActive(true);
                        m_closeBtn.isEnabled = true;
                        m_doubleBtn.gameObject.SetActive(true);
                        m_doubleBtn.isEnabled = true;
                        m_okBtn.gameObject.SetActive(false);
                        m_doubleBtn.transform.LocalPositionX(0);
                    }
                    else
                    {
                        LoginState.Instance.ClosePopUpWindow();
                        if (GameEnviroment.Instance.EnableGA)
                        {
                            GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("DailyRewards:NoAds");
                        }
                    }
                }
                else//防止登录时直接面板刚打开对话框，就会引起hideui会失效
                {
                    LoginState.Instance.ClosePopUpWindow();
                }
            });
        }
        else if (rewardValue.Type == GameRewardType.Gold)
        {
            HudManager.Instance.PlayFlyEffect(HudFlyEffect.Gold, rewardTrans, rewardValue.Value);
            Timer.AddDelayFunc(1.0f, () =>
            {
                PaymentManager.CoinsEvent = "Daily";
                PaymentManager.GetInstance().AddCoins(rewardValue.Value);
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source,
                        "Coins",
                        rewardValue.Value,
                        "DailyRewards",
                        "Day" + rewardedDay);
                }
                if (DB.GetInt("VideoDaily") == 0)
                {
                    if (GlobalVars.Ads.IsGiftAdAvailable(videoId))
                    {
                        m_closeBtn.gameObject.SetActive(true);
                        m_closeBtn.isEnabled = true;
                        m_doubleBtn.gameObject.SetActive(true);
                        m_doubleBtn.isEnabled = true;
                        m_okBtn.gameObject.SetActive(false);
                        m_doubleBtn.transform.LocalPositionX(0);
                    }
                    else
                    {
                        LoginState.Instance.ClosePopUpWindow();
                        if (GameEnviroment.Instance.EnableGA)
                        {
                            GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("DailyRewards:NoAds");
                        }
                    }
                }
                else//防止登录时直接面板刚打开对话框，就会引起hideui会失效
                {
                    LoginState.Instance.ClosePopUpWindow();
                }
            });
        }
        else if (rewardValue.Type == GameRewardType.PetPoint)
        {
            HudManager.Instance.PlayFlyEffect(HudFlyEffect.PetPoint, rewardTrans, rewardValue.Value);
            Timer.AddDelayFunc(1.0f, () =>
            {
                PetManager.Singleton.AddPetPoint(rewardValue.Value);
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, 
                        "PetPoint", 
                        rewardValue.Value,
                        "DailyRewards",
                        "Day" + rewardedDay);
                }
                if (DB.GetInt("VideoDaily") == 0)
                {
                    if (GlobalVars.Ads.IsGiftAdAvailable(videoId))
                    {
                        m_closeBtn.gameObject.SetActive(true);
                        m_closeBtn.isEnabled = true;
                        m_doubleBtn.gameObject.SetActive(true);
                        m_doubleBtn.isEnabled = true;
                        m_okBtn.gameObject.SetActive(false);
                        m_doubleBtn.transform.LocalPositionX(0);
                    }
                    else
                    {
                        LoginState.Instance.ClosePopUpWindow();
                        if (GameEnviroment.Instance.EnableGA)
                        {
                            GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("DailyRewards:NoAds");
                        }
                    }
                }
                else//防止登录时直接面板刚打开对话框，就会引起hideui会失效
                {
                    LoginState.Instance.ClosePopUpWindow();
                }
            });
        }

        LocalUser.Current.DailyGetRewardDay = GlobalVars.ServerTime.Year % 100 * 10000 + GlobalVars.ServerTime.Month * 100 + GlobalVars.ServerTime.Day;
        LocalUser.Current.DailyRewardedDay = rewardedDay;
        DB.SetInt("DailyRewardedDay", LocalUser.Current.DailyRewardedDay);
        DB.SetInt("DailyGetRewardDay", LocalUser.Current.DailyGetRewardDay);
        CloudLoginManager.Instance.UploadUserData();
        Refresh();
        m_doubleBtn.isEnabled = false;
    }

    void SetRewardsAlpha(Transform trans, float alpha)
    {
        System.Collections.Generic.List<UIWidget> allUIWidgets = new System.Collections.Generic.List<UIWidget>();
        UIToolkits.FindComponents<UIWidget>(trans, allUIWidgets);
        foreach (UIWidget widget in allUIWidgets)
        {
            widget.alpha = alpha;
        }
    }

    void Refresh()
    {
        // 检查是否可以直接领取
        int rewardedDay = 0;
        bool canGetThisDay = LocalUser.Current.CanGetDailyReward(out rewardedDay);
        if (canGetThisDay)
        {
            m_closeBtn.gameObject.SetActive(false);
        }
        rewardedDay = rewardedDay % 7;

        // 刷新7个图标
        for (int i = 0; i < 7; ++i)
        {
            UIMission.RefreshReward(m_dailyRewardsTrans[i], m_dailyRewards[i].Rewards.Items[0]);
            UILabel dayTxt = UIToolkits.FindComponent<UILabel>(m_dailyRewardsTrans[i], "DayTxt");
            UILabel dayTxtPassed = UIToolkits.FindComponent<UILabel>(m_dailyRewardsTrans[i], "DayTxtPassed");
            dayTxt.text = string.Format(Localization.Get("TextSignDay"), i + 1);
            dayTxtPassed.text = dayTxt.text;

            UISprite select = UIToolkits.FindComponent<UISprite>(m_dailyRewardsTrans[i], "Selected");
            Transform rewardBoard = UIToolkits.FindComponent<Transform>(m_dailyRewardsTrans[i], "RewardBoard");
            if (i < rewardedDay)
            {
                UISprite check = UIToolkits.FindComponent<UISprite>(m_dailyRewardsTrans[i], "Checked");
                check.gameObject.SetActive(true);
                SetRewardsAlpha(rewardBoard, 0.5f);
                select.gameObject.SetActive(false);
                dayTxt.gameObject.SetActive(false);
                dayTxtPassed.gameObject.SetActive(true);
            }
            else if (i == rewardedDay)
            {
                if (canGetThisDay)
                {
                    UISprite check = UIToolkits.FindComponent<UISprite>(m_dailyRewardsTrans[i], "Checked");
                    check.gameObject.SetActive(false);
                    SetRewardsAlpha(rewardBoard, 1.0f);
                    select.gameObject.SetActive(true);
                    dayTxt.gameObject.SetActive(false);
                    dayTxtPassed.gameObject.SetActive(true);
                }
                else
                {
                    UISprite check = UIToolkits.FindComponent<UISprite>(m_dailyRewardsTrans[i], "Checked");
                    check.gameObject.SetActive(true);
                    SetRewardsAlpha(rewardBoard, 0.5f);
                    select.gameObject.SetActive(false);
                    dayTxt.gameObject.SetActive(false);
                    dayTxtPassed.gameObject.SetActive(true);
                }
            }
            else if (i > rewardedDay)
            {
                UISprite check = UIToolkits.FindComponent<UISprite>(m_dailyRewardsTrans[i], "Checked");
                check.gameObject.SetActive(false);
                SetRewardsAlpha(rewardBoard, 1.0f);
                select.gameObject.SetActive(false);
                dayTxt.gameObject.SetActive(true);
                dayTxtPassed.gameObject.SetActive(false);
            }
        }

        // 显示右侧按钮
        m_okBtn.isEnabled = true;
        m_okBtn.transform.LocalPositionX(0f);
        if (m_doubleBtn != null)
        {
            m_doubleBtn.gameObject.SetActive(false);
        }

        if (canGetThisDay || UIWindowManager.Singleton.IsVisible<UIFTUE>())
        {
            m_okBtnLabel.text = Localization.Get("UIBtnSign");
            m_okBtn.gameObject.SetActive(true);
        }
        else
        {
            m_closeBtn.gameObject.SetActive(true);
            m_okBtnLabel.text = Localization.Get("UIBtnOK");
            if (m_doubleBtn != null)
            {
                m_doubleBtn.isEnabled = GlobalVars.Ads.IsGiftAdAvailable(videoId);
                m_doubleBtn.transform.LocalPositionX(0f);
                bool isSaleVideo = false;
                if (!isSaleVideo)
                {
                    m_doubleBtn.transform.FindComponent<UILabel>().text = "FREE";
                }
                if (DB.GetInt("VideoDaily") == 0)
                {
                    m_doubleBtn.gameObject.SetActive(true);
                    m_okBtn.gameObject.SetActive(false);
                }
                else
                {
                    m_doubleBtn.gameObject.SetActive(false);
                    m_okBtn.gameObject.SetActive(true);
                }
            }
            else
            {
                m_okBtn.gameObject.SetActive(true);
            }
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        Refresh();
        m_okBtn.isEnabled = true;
        m_closeBtn.isEnabled = true;
    }
}
