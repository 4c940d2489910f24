/*
 * Drives the map and in-level HUD. InitMenu looks up child widgets by name and wires click
 * handlers once. RefreshLeftOrRightMenu decides which side boards are visible (lucky draw, piggy,
 * festivals, collection, chasing, subscription buffs, gift, video) and then stacks the active ones
 * in two columns. OnUpdate runs each frame to tick countdown labels, and it calls back into those
 * refresh methods when a timer hits zero, so the per-frame path and the layout path share the same
 * board fields. The fly-item methods open the main menu, lock its buttons, animate reward icons
 * into the bag or heart, then close the menu through chained timer delays.
 */
using UnityEngine;

using System;

using System.Collections.Generic;

using System.Linq;



using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;



public class CookyHudManager : HudManager
{
    /// <summary>
    /// Key under which CountDownManager tracks the wait started after a free-coins video; OnUpdate
    /// hides the video board while this countdown reports as running.
    /// </summary>
    const string Hud_Coins_Key = "MapHudCoins";

    #region Attribute
    private UIButton buttonSubScribe;
    private Transform buffBoard;
    public UIButton buffColorBtn;
    public UIButton buffScoreBtn;
    private UILabel labelBuffTips;
    private TweenScale tweenBuffTips;
    /// <summary>
    /// Ad placement id handed to the ads layer for the free-coins video. It is used both to check
    /// availability and to read the coin amount, and it stays empty unless InitMenu sees the
    /// JellyJam skin.
    /// </summary>
    public string goldVideoId = string.Empty;
    

    private UILabel m_heartTime;
    private UIButton m_riddleBtn;
    private UIButton m_videoADBtn;
    private UIButton m_piggyBtn;
    private UILabel m_piggyCoin;
    private UILabel m_piggyCountDown;
    /// <summary>
    /// Seconds of accumulated frame time between the periodic scale pulses that ShowPiggyCountDown
    /// plays on the piggy board.
    /// </summary>
    private float piggyIconEffectTime = 10;

    private Transform tweenHalloweenBoard;
    private UIButton m_halloweenBtn;
    private UILabel labelHalloween;

    private Transform tweenChristmasBoard;
    private UIButton m_christmasBtn;
    private UILabel labelChristmas;


    private UIButton m_collectBtn;
    private UILabel m_collectCountDown;
    private UISprite m_collectIcon;

    private UIButton m_chasingBtn;
    private UILabel m_chasingCountDown;
    private UILabel m_chasingTip;

    // Achievement
    private UILabel m_totalStar;
    /// <summary>
    /// Pause in seconds after the last flown icon lands before the menu starts closing; PlayFlyItem
    /// and PlayFlyItems set it before FlyItem reads it.
    /// </summary>
    private float m_menuBackDelay;
    public UILabel m_giftBagCountDownText;
    public DateTime m_giftCountDownTime;
    private int m_timeBagId;
    private NumberDrawer m_achivementCount;
    private UIButton m_scroeWallBtn;

    // LuckyDraw
    private Transform m_luckDrawBoard;
    private Transform m_inviteBoard;
    private Transform m_magScoreBoard;
    private Transform m_riddleBoard;
    private Transform m_videBoard;
    private Transform m_piggyBoard;
    private Transform subscribeBoard;
    private Transform m_collectionBoard;
    private Transform m_chasingBoard;
    private UILabel m_luckyDrawBtnTxt;
    /// <summary>
    /// Set while the lucky-draw label shows a countdown instead of its title; while true, OnUpdate
    /// re-runs RefreshLuckyDrawTime every frame.
    /// </summary>
    private bool m_isShowLuckyDrawWatchVideo = false;
    /// <summary>
    /// Resting local position of the achievement badge, captured in InitMenu and restored when
    /// HideMainMenuInMap moves the badge back under MainImg.
    /// </summary>
    private Vector3 m_achivementCountPos;

    /// <summary>
    /// True when the video board's visibility is left to OnUpdate's countdown check rather than
    /// being forced on by RefreshVideoADBtn.
    /// </summary>
    private bool m_hasVideo = false;
    private UILabel m_videoCountDown;
    /// <summary>
    /// Coin amount read from the ad data by RefreshVideoADBtn and written into the video label by
    /// OnUpdate.
    /// </summary>
    private int m_videoGoldNum = 0;
    private bool m_hasSpinAd = false;

    #endregion

    #region Implement

    /// <summary>
    /// Runs the base setup first, then resolves each widget by child name and registers click
    /// handlers. It must run before RefreshLeftOrRightMenu or OnUpdate, which read these fields
    /// directly.
    /// </summary>
    protected override void InitMenu()
    {
        base.InitMenu();

        // Heart
        m_heartTime = GetChildComponent<UILabel>("HeartTime");

        // Riddle
        m_riddleBtn = GetChildComponent<UIButton>("RiddleBtn");

        // Video
        m_videoADBtn = GetChildComponent<UIButton>("VideoADBtn");
        m_videBoard = GetChildComponent<Transform>("VideoADBoard");

        // Achievement
        m_totalStar = GetChildComponent<UILabel>("TotalStarTxt");
        m_achivementCount = GetChildComponent<NumberDrawer>("ArchivementCount");
        // Saved because ShowMainMenuInMap later reparents the badge onto the achievement button
        // and moves it.
        m_achivementCountPos = m_achivementCount.transform.localPosition;

        // LuckyDraw
        m_luckDrawBoard = GetChildComponent<Transform>("LuckyDrawBoard");

        // Invite
        m_inviteBoard = GetChildComponent<Transform>("InviteBoard");

        // Riddle
        m_riddleBoard = GetChildComponent<Transform>("RiddleBoard");

        // MGScore
        m_magScoreBoard = GetChildComponent<Transform>("MGScroeWallBoard");

        // Subscribe
        subscribeBoard = GetChildComponent<Transform>("SubscribeBoard");
        buttonSubScribe = GetChildComponent<UIButton>("SubscribeBtn");
        AddChildComponentMouseClick("SubscribeBtn", OnClickSubscribe);

        //buff
        buffBoard = GetChildComponent<Transform>("BuffBoard");
        buffColorBtn = GetChildComponent<UIButton>("BuffColor");
        buffScoreBtn = GetChildComponent<UIButton>("BuffScore");
        AddChildComponentMouseClick("BuffColor", OnClickBuffColor);
        AddChildComponentMouseClick("BuffScore", OnClickBuffScore);

        // RefreshBuffBoard does nothing while subscriptions are off, so this is what keeps the
        // buff board hidden in that case, provided the subscribe board exists.
        if(!GameEnviroment.Instance.OpenSubscribe && subscribeBoard != null)
        {
            subscribeBoard.gameObject.SetActive(false);
            buffBoard.gameObject.SetActive(false);
        }

        labelBuffTips = GetChildComponent<UILabel>("LabelBuffTips");
        tweenBuffTips = GetChildComponent<TweenScale>("BuffTips");
        // The tip bubble starts hidden; ShowBuffTips reparents it under the tapped buff and shows
        // it on demand.
        if(tweenBuffTips != null)
        {
            tweenBuffTips.gameObject.SetActive(false);
        }

        //piggy
        m_piggyBoard = GetChildComponent<Transform>("PiggyBoard");       
        m_piggyBtn = GetChildComponent<UIButton>("PiggyBtn");
        m_piggyCoin = GetChildComponent<UILabel>("PiggyCoin");
        m_piggyCountDown = GetChildComponent<UILabel>("PiggyCountDown");
        AddChildComponentMouseClick("PiggyBtn", OnPiggyBtnClick);

        //Halloween
        tweenHalloweenBoard = GetChildComponent<Transform>("HalloweenBoard");
        labelHalloween = GetChildComponent<UILabel>("HalloweenTime");
        m_halloweenBtn = GetChildComponent<UIButton>("HalloweenBtn");
        AddChildComponentMouseClick("HalloweenBtn", OnClickHalloween);

        //Christmas
        tweenChristmasBoard = GetChildComponent<Transform>("ChristmasBoard");
        labelChristmas = GetChildComponent<UILabel>("ChristmasTime");
        m_christmasBtn = GetChildComponent<UIButton>("ChristmasBtn");
        AddChildComponentMouseClick("ChristmasBtn", OnClickChristmas);

        //collection
        m_collectIcon = GetChildComponent<UISprite>("CollectionIcon");
        m_collectionBoard = GetChildComponent<Transform>("CollectionBoard");
        m_collectCountDown = GetChildComponent<UILabel>("CollectionCountDown");
        m_collectBtn = GetChildComponent<UIButton>("CollectionBtn");
        AddChildComponentMouseClick("CollectionBtn", OnClickCollection);

        //chasing
        m_chasingBoard = GetChildComponent<Transform>("ChasingBoard");
        m_chasingBtn = GetChildComponent<UIButton>("ChasingBtn");
        AddChildComponentMouseClick("ChasingBtn", OnClickChasing);
        m_chasingCountDown = GetChildComponent<UILabel>("ChasingCountDown");
        m_chasingTip = GetChildComponent<UILabel>("ChasingTip");


        AddChildComponentMouseClick("RiddleBtn", OnRiddleBtnClick);
        
        AddChildComponentMouseClick("LuckyDrawBtn", OnLuckyDrawBtnClick);

        m_giftBagCountDownText = GetChildComponent<UILabel>("GiftBagCountDown");

        // Only the JellyJam skin uses a named video placement; every other skin keeps the empty
        // id.
        if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
        {
            goldVideoId = "freeCoins";
        }

        // Asks GiftBagManager to pop the login gift. The callback records Login as UIGift's pop
        // position before opening the window, so the window knows where it was opened from.
        AddChildComponentMouseClick("GiftBagBtn", () =>
        {
            GiftBagManager.Instance.PopGift(GiftBagManager.PopPos.Login, () =>
            {
                UIGift.popPos = GiftBagManager.PopPos.Login;
                LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIGift>());
            }, true);
            
        });
        //video collect
        AddChildComponentMouseClick("VideoADBtn", () =>
        {
            // Reward handler that the ads layer runs after the video for goldVideoId. It grants
            // coins, logs analytics, stores the watch time, starts the Hud_Coins_Key countdown and
            // refreshes the button.
            GlobalVars.Ads.ShowVideo(() =>
            {
                if (GameEnviroment.Instance.CurSkin == SkinName.CandyWorld)
                {
                    Adjust.Instance.TrackEvent("ADJUST_GOLD_VIDEO_TOKEN");
                }
                if (GameEnviroment.Instance.CurSkin == SkinName.FishCrush)
                {
                    Adjust.Instance.TrackEvent("ADJUST_FISH_VIDEO_TOKEN");
                }
                // The coin reward is read at reward time, so the amount granted follows the
                // current ad data even if the label was filled earlier.
                int goldNum = GlobalVars.Ads.GetAdData<int>(goldVideoId, 5, "number");

                if (GameEnviroment.Instance.EnableGA)
                {
                    // When analytics are enabled, the same design event goes to GameAnalytics and
                    // to Unity Analytics, and the coin gain is logged as a resource source tagged
                    // as ads.
                    GA_Wrapper.AddDesignEvent("Ads:GetCoinsFromHudVideo");
                    UnityEngine.Analytics.AnalyticsEvent.Custom("Ads:GetCoinsFromHudVideo");

                    GA_Wrapper.AddResourceEvent(
                        GAResourceFlowType.Source,
                        "Coins",
                        goldNum,
                        "Ads",
                        "HudADGetCoin"
                        );
                }
                // CoinsEvent is set before AddCoins so that this grant is tagged as free coins.
                PaymentManager.CoinsEvent = "FreeCoins";
                PaymentManager.GetInstance().AddCoins(goldNum, true);
                UINewItem.AppendGold(goldNum);
                UINewItem.ShowItems(ShowMapItems);

                SetShowItem(true, false, false, false, false, false, false,false);
                TDGAVirtualCurrency.OnReward(goldNum, "Ads");
                LocalUser.Current.ChangePayScore(PayScores.WatchRewardedVideo);
                // The watch time is kept in ticks, both on the user and in DB under its own key.
                LocalUser.Current.LastWatchFreeCoinsVideoTick = DateTime.Now.Ticks;
                DB.SetLong("LastWatchFreeCoinsVideoTickL", LocalUser.Current.LastWatchFreeCoinsVideoTick);

                // Starting this countdown is what makes OnUpdate hide the video board until it
                // ends, as long as m_hasVideo is set.
                CountDownManager.Instance.StartCountDown(Hud_Coins_Key, 600, CountDownManager.CountDownType.Local);

                // Re-checks availability: the board is either hidden, forced on in test or
                // no-interval modes, or handed over to OnUpdate's countdown check.
                RefreshVideoADBtn();

            }, goldVideoId);


        });
        m_scroeWallBtn = GetChildComponent<UIButton>("ScoreWallBtn");
        // This class only ever hides the score-wall board; RefreshMgScoreBoard hides it again on
        // each layout refresh.
        m_magScoreBoard.gameObject.SetActive(false);

        // The lucky-draw label sits under the board's LuckyDrawBtn child. It is rewritten with
        // either the draw title or a countdown.
        m_luckyDrawBtnTxt = m_luckDrawBoard.FindChild<UILabel>("LuckyDrawBtn/ContentLabel");
    }

    private void RefreshMgScoreBoard()
    {
        m_magScoreBoard.gameObject.SetActive(false);
    }

    private void OnScroeWall()
    {
    }

    /// <summary>
    /// Shows hearts as count/max, or the free-heart sprite and the free period's remaining time.
    /// Outside free mode it shows either the max marker or the time until the next heart.
    /// </summary>
    protected override void RefreshHeart()
    {
        base.RefreshHeart();
        int heartCount = HeartManager.HeartCount;
        // The fake heart raises only the displayed count, not HeartManager's value.
        if (m_bShowFakeHeart)
        {
            heartCount++;
        }

		// The count label is looked up by name on every refresh rather than cached.
		UILabel heartNumLabel = GetChildComponent<UILabel>("HeartNum");
        if (HeartManager.IsFreeHeart())
        {
            Heart.spriteName = "HeartLimit";
            heartNumLabel.text = string.Empty;
        }
        else
        {
            Heart.spriteName = "IconHeart";
            // Example: HeartCount 2 with a fake heart showing and a maximum of 5 produces "3/5".
            heartNumLabel.text = heartCount.ToString() + "/" + HeartManager.MaxHeartCount;
        }
        
        // In free-heart mode the add-heart button is hidden and the timer label shows how long the
        // free period has left.
        if(HeartManager.IsFreeHeart())
        {
            m_heartTime.gameObject.SetActive(true);
            m_maxHeart.gameObject.SetActive(false);
            m_heartTime.text = HeartManager.GetFreeHeartRestTimeStr();
            m_addHeartBtn.gameObject.SetActive(false);
        }
        else
        {            
            // The add-heart button hidden during free hearts comes back with the other add button.
            m_addHeartBtn.gameObject.SetActive(m_addCoinBtn.gameObject.activeSelf);
            // At or above the maximum no heart is regenerating, so the max marker takes the
            // timer's place.
            if(heartCount >= HeartManager.MaxHeartCount)
            {
                m_heartTime.gameObject.SetActive(false);
                m_maxHeart.gameObject.SetActive(true);
            }
            else
            {
                
                int heartInterval = HeartManager.GetHeartInterval();
                m_heartTime.gameObject.SetActive(true);
                m_maxHeart.gameObject.SetActive(false);

                // Seconds to the next heart are the interval minus the time since HeartManager's
                // heart timestamp. Example: interval 1800 with 1000 s elapsed leaves 800, shown as
                // 13:20.
                TimeSpan ts = GlobalVars.TimeUtcNow - HeartManager.GetHeartTime;
                int secondsLeft = heartInterval - (int)ts.TotalSeconds;
                int min = secondsLeft / 60;
                int sec = secondsLeft % 60;
                m_heartTime.text = string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec);
            }
        }
    }

    /// <summary>
    /// forward true opens the main menu and false closes it. During a level the sound, music, quit
    /// and help buttons slide in or out; on the map the map-specific set is used.
    /// </summary>
    protected override void OnShowMenu(bool forward)
    {
        base.OnShowMenu(forward);

        if (forward)
        {
            // Native ads follow the menu only after more than 40 stages are available; the close
            // branch uses the same threshold so every show has a matching hide.
            if (LocalUser.Current.StageAvailableCount > 40)
            {
                GlobalVars.Ads.ShowNativeAD();
            }

            if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal
                || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge
                || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
            {
                this.ShowMainMenuItem(m_soundBtn.GetComponent<TweenPosition>());
                this.ShowMainMenuItem(m_musicBtn.GetComponent<TweenPosition>());
                this.ShowMainMenuItem(m_outBtn.GetComponent<TweenPosition>());
                this.ShowMainMenuItem(m_helpBtn.GetComponent<TweenPosition>());

                // Pausing happens only when the menu opens during a level.
                GameLogic.Singleton.PauseGame();
                
            }
            else if (GlobalVars.CurAppFlow == TAppFlow.Map)
            {
                ShowMainMenuInMap();
            }
        }
        else
        {
            if (LocalUser.Current.StageAvailableCount > 40)
            {
                GlobalVars.Ads.HideNativeAD();
            }

            if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal
                || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge
                || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
            {
                this.HideMainMenuItem(m_soundBtn.GetComponent<TweenPosition>());
                this.HideMainMenuItem(m_musicBtn.GetComponent<TweenPosition>());
                this.HideMainMenuItem(m_outBtn.GetComponent<TweenPosition>());
                this.HideMainMenuItem(m_helpBtn.GetComponent<TweenPosition>());
            }
            else if (GlobalVars.CurAppFlow == TAppFlow.Map)
            {
                HideMainMenuInMap();
            }
        }
    }

    /// <summary>
    /// Slides in the four map menu buttons. After 0.2 s it reparents the achievement badge onto the
    /// achievement button at offset (105, 105), so the badge travels with the button.
    /// </summary>
    public void ShowMainMenuInMap()
    {
        ShowMainMenuItem(m_achivementBtn.GetComponent<TweenPosition>());
        ShowMainMenuItem(m_bagBtn.GetComponent<TweenPosition>());
        ShowMainMenuItem(m_outBtn.GetComponent<TweenPosition>());
        ShowMainMenuItem(m_settingBtn.GetComponent<TweenPosition>());
        Timer.AddDelayFunc(0.2f, () =>
        {
            m_achivementCount.transform.parent = m_achivementBtn.transform;
            m_achivementCount.transform.localPosition = new Vector3(105, 105, 0);
        });
    }

    /// <summary>
    /// Reverse of ShowMainMenuInMap. The badge returns to MainImg at its saved position in the
    /// callback passed with the achievement button's hide, so it stays on the button while the
    /// button leaves.
    /// </summary>
    public void HideMainMenuInMap()
    {
        HideMainMenuItem(m_achivementBtn.GetComponent<TweenPosition>(), () => {
            m_achivementCount.transform.parent = this.GetChildComponent<Transform>("MainImg");
            m_achivementCount.transform.localPosition = m_achivementCountPos;
        });        
        HideMainMenuItem(m_bagBtn.GetComponent<TweenPosition>());
        HideMainMenuItem(m_outBtn.GetComponent<TweenPosition>());
        HideMainMenuItem(m_settingBtn.GetComponent<TweenPosition>());        
    }

    /// <summary>
    /// Sets sprite names from state: the pause icon during levels and the main icon elsewhere, plus
    /// open or closed music and sound icons from the global flags.
    /// </summary>
    protected override void RefreshIcons()
    {
        base.RefreshIcons();

        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal
            || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge
            || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
        {
            m_mainBtn.normalSprite = "settings-Pause";
        }
        else
        {
            m_mainBtn.normalSprite = "settings-Main";
        }

        if (GlobalVars.UseMusic)
        {
            m_musicBtn.normalSprite = "OptionMusic";
        }
        else
        {
            m_musicBtn.normalSprite = "OptionMusic_Close";
        }

        if (GlobalVars.UseSFX)
        {
            m_soundBtn.normalSprite = "OptionSound";
        }
        else
        {
            m_soundBtn.normalSprite = "OptionSound_Close";
        }

        RefreshAchievementCount();
    }

    /// <summary>
    /// Recomputes every side board's visibility, then lays out the active children of LeftMenu and
    /// RightMenu. The refresh calls must come first, because the layout only places boards that are
    /// active at that moment.
    /// </summary>
    public override void RefreshLeftOrRightMenu()
    {
        base.RefreshLeftOrRightMenu();
        RefreshTotalStar();
        RefreshAchievementCount();

        RefreshLuckyDrawBtn();
        RefreshInviteBtn();
        RefreshGiftBoard();
        RefreshMgScoreBoard();

        RefreshTimeBag();
        RefreshLuckyDrawBtn(false);
        RefreshPiggyBoard();

        RefreshBuffBoard();

        //festival
        RefreshHalloween();
        RefreshChristmas();

        //collection
        RefreshCollectBoard();

        //chasing
        RefreshChasingBoard();

        // Refresh For 橫的
        int index = 0;
        // Active children stack downward from y = -150 in 120-unit steps, and hidden ones are
        // skipped so no gaps appear. For example, the third visible board lands at y = -390.
        foreach (Transform t in GetHudTransform("LeftMenu"))
        {
            if (t.gameObject.activeSelf)
            {
                t.transform.localPosition = new Vector3(53f, -150 - 120 * index, 0);
                index += 1;
            }
        }

        index = 0;
        foreach (Transform t in GetHudTransform("RightMenu"))
        {
            if (t.gameObject.activeSelf)
            {
                // The right column mirrors the left one at x = -53.
                t.transform.localPosition = new Vector3(-53f, -150 - 120 * index, 0);
                index += 1;
            }
        }
    }

    /// <summary>
    /// The gift board shows only when gifts are enabled, login has succeeded, and GiftBagManager
    /// allows a login pop.
    /// </summary>
    private void RefreshGiftBoard()
    {
        if (GameEnviroment.Instance.OpenGift)
        {
            m_giftBoard.gameObject.SetActive(CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess
                                             && GiftBagManager.Instance.CheckCanPop(GiftBagManager.PopPos.Login));
        }
        else
        {
            m_giftBoard.gameObject.SetActive(false);
        }
    }

    private void RefreshInviteBtn()
    {
        m_inviteBoard.gameObject.SetActive(false);
    }

    #region FlyEffect

    /// <summary>
    /// Launches num icons from the source toward the bag, or toward the heart for infinite hearts.
    /// Each landing replays the bag animation and particles, and the last landing starts the chain
    /// that closes the menu and calls endCb.
    /// </summary>
    public override void FlyItem(PurchasedItem item, Transform from, int num, System.Action endCb)
    {
        base.FlyItem(item, from, num, endCb);

        // Screen positions for both ends are computed with the UIArchivement window's camera.
        Camera UICam = UIWindowManager.Singleton.GetUIWindow<UIArchivement>().CurCamera;
        Vector2 beginPos = UIToolkits.GetUIObjectScreenPos(from, UICam);
        Vector2 endPos = Vector2.zero;

        UISprite effectTarget = m_flyBag.GetComponent<UISprite>();

        if (item == PurchasedItem.Item_InfiniteHeart)
        {
            endPos = UIToolkits.GetUIObjectScreenPos(Heart.transform, UICam);
        }
        else
        {
            endPos = UIToolkits.GetUIObjectScreenPos(m_flyBag.transform, UICam);
        }


        // The flight curve depends on which half of the screen the source is in and whether the
        // target is higher. Example: on a 1280-wide screen, a source at x = 900 with a higher
        // target uses ItemRewardFlyRight; the same rise from x = 300 uses ItemRewardFlyLeft.
        int halfWidth = BaseApplication.BaseSingleton.Width / 2;
        string flyCurName = string.Empty;
        if (beginPos.x > halfWidth)
        {
            if (endPos.y > beginPos.y)
            {
                flyCurName = "ItemRewardFlyRight";
            }
            else
            {
                flyCurName = "ItemRewardFlyLeft";
            }
        }
        else
        {
            if (endPos.y > beginPos.y)
            {
                flyCurName = "ItemRewardFlyLeft";
            }
            else
            {
                flyCurName = "ItemRewardFlyRight";
            }
        }

        for (int index = 0; index < num; ++index)
        {
            // A per-iteration copy of the index, so each landing callback compares its own value
            // with num - 1.
            int i = index;
            // The 0.05 * index argument staggers the icons so they leave one after another rather
            // than together.
            FlyEffectManager.Singleton.AddFlyEffect(EffectSprite.UISingleSpriteOnUI,
                item.ToString(),
                flyCurName,
                beginPos,
                endPos,
                0.0f,
                0.05f * index,
                () =>
                {
					// Rewinding before Play restarts the bag's bounce on every landing, even if
					// the previous bounce is still running.
					Animation anim = effectTarget.GetComponent<Animation>();
					anim.Rewind();
					anim.Play();

					ParticleSystem ps = effectTarget.transform.FindChild<ParticleSystem>("ObtainItem");
                    ps.gameObject.SetActive(true);
                    ps.Play();

                    // Only the last icon, which has the largest stagger, schedules the close-down,
                    // so the menu waits for the whole batch.
                    if (i == num - 1)
                    {
                        // Waits m_menuBackDelay, then the achievement button tween's duration plus
                        // delay, before the menu is hidden.
                        Timer.AddDelayFunc(m_menuBackDelay, () =>
                        {
                            TweenPosition tp = m_achivementBtn.GetComponent<TweenPosition>();
                            Timer.AddDelayFunc(tp.duration + tp.delay, () => {

                                // Only calls that received a callback hide the map menu.
                                // PlayFlyItems passes null to every item after the first, so the
                                // menu is hidden once.
                                if (endCb != null)
                                {
                                    HideMainMenuInMap();
                                }

                                // 0.4 s later it re-enables the buttons that the Play methods
                                // disabled, deactivates the menu and clears m_bShowMainMenu, all
                                // before endCb runs.
                                Timer.AddDelayFunc(0.4f, () =>
                                {
                                    m_flyBag.gameObject.SetActive(false);
                                    m_achivementBtn.isEnabled = true;
                                    m_bagBtn.isEnabled = true;
                                    m_settingBtn.isEnabled = true;
                                    m_mainBtn.isEnabled = true;
                                    m_outBtn.isEnabled = true;
                                    GetChildComponent<UIButton>("BlockerBtn").isEnabled = true;

                                    m_mainMenu.gameObject.SetActive(false);
                                    m_bShowMainMenu = false;

                                    if (endCb != null)
                                    {
                                        endCb();
                                    }
                                });
                                
                            });

                            // Runs right after the close timer is scheduled, so the particles
                            // switch off m_menuBackDelay after the last landing.
                            ps.gameObject.SetActive(false);
                        });
                    }
                });
        }
    }

    /// <summary>
    /// After the base call, infinite hearts return early: no menu is opened and FlyItem is not
    /// started from here.
    /// </summary>
    public override void PlayFlyItem(PurchasedItem item, Transform from, int num, System.Action endCb)
    {
        base.PlayFlyItem(item, from, num, endCb);

        if (item == PurchasedItem.Item_InfiniteHeart)
        {
            return;
        }

        // Opens the menu and locks its buttons so nothing can be pressed while icons fly; the last
        // callback in FlyItem undoes this.
        PlayForward(m_mainMenu);
        m_mainMenu.gameObject.SetActive(true);
        m_flyBag.gameObject.SetActive(true);
        m_achivementBtn.isEnabled = false;
        m_bagBtn.isEnabled = false;
        m_settingBtn.isEnabled = false;
        m_mainBtn.isEnabled = false;
        m_outBtn.isEnabled = false;
        GetChildComponent<UIButton>("BlockerBtn").isEnabled = false;
        // A single item uses a fixed 1.1 s pause before the menu closes.
        m_menuBackDelay = 1.1f;
        // Waits for the menu tween, then shows the map buttons and, after the bag button's own
        // tween, starts the flight, so the bag is in place before icons aim at it.
        Timer.AddDelayFunc(m_mainMenu.duration + m_mainMenu.delay, () =>
        {
            TweenPosition tp = m_bagBtn.GetComponent<TweenPosition>(); 
            Timer.AddDelayFunc(tp.delay + tp.duration, () =>
            {
                FlyItem(item, from, num, endCb);
            });
            ShowMainMenuInMap();
        });
    }

    /// <summary>
    /// Same sequence as PlayFlyItem for several items. items, froms and nums are read by index, so
    /// they must be non-empty and equally long. Unlike PlayFlyItem, there is no base call and no
    /// infinite-heart exit.
    /// </summary>
    public override void PlayFlyItems(List<PurchasedItem> items, List<Transform> froms, List<int> nums, System.Action endCb)
    {
        PlayForward(m_mainMenu);
        m_mainMenu.gameObject.SetActive(true);
        m_flyBag.gameObject.SetActive(true);
        m_achivementBtn.isEnabled = false;
        m_bagBtn.isEnabled = false;
        m_settingBtn.isEnabled = false;
        m_mainBtn.isEnabled = false;
        m_outBtn.isEnabled = false;
        GetChildComponent<UIButton>("BlockerBtn").isEnabled = false;
        int maxNum = 0;
        for (int i = 0; i < nums.Count; ++i)
        {
            if (maxNum < nums[i])
            {
                maxNum = nums[i];
            }
        }
        // The pause grows with the largest batch: nums {3, 10} gives 1.1 + 10 × 0.08 = 1.9 s.
        m_menuBackDelay = 1.1f + maxNum * 0.08f;
        Timer.AddDelayFunc(m_mainMenu.duration + m_mainMenu.delay, () =>
        {

            TweenPosition tp = m_bagBtn.GetComponent<TweenPosition>();
            Timer.AddDelayFunc(tp.delay + tp.duration, () =>
            {
                // Only the first item receives endCb, which makes it the one FlyItem call that
                // hides the menu and reports completion.
                FlyItem(items[0], froms[0], nums[0], endCb);
                for (int i = 1; i < items.Count; ++i)
                {
                    FlyItem(items[i], froms[i], nums[i], null);
                }
            });
            ShowMainMenuInMap();
        });
    }
    #endregion
    #region Riddle
    private void OnRiddleBtnClick()
    {
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIRiddleRetry>());
    }

    #endregion

    #region TimeBag

    private void RefreshTimeBag()
    {
    }

    #endregion

    #region Extends

    /// <summary>
    /// Shows the riddle board once riddle stages are enabled and the player has finished at least
    /// as many stages as riddle 1's opening stage. The Aim marker under the button shows while a
    /// box is available.
    /// </summary>
    protected override void RefreshRiddleBtn()
    {
        if (GameEnviroment.Instance.EnableRiddleStage && RiddleManager.Singleton != null
            && LocalUser.Current.FinishedStageCount >= RiddleManager.Singleton.GetOpenStage(1))
        {
            m_riddleBoard.gameObject.SetActive(true);

            UISprite aim = UIToolkits.FindComponent<UISprite>(m_riddleBtn.transform, "Aim");
            aim.gameObject.SetActive(RiddleManager.Singleton.HasAvailableBox());
        }
        else
        {
            m_riddleBoard.gameObject.SetActive(false);
        }
    }

    #endregion

    /// <summary>
    /// CookyVideoADBtn button
    /// </summary>
    protected override void RefreshVideoADBtn()
    {
        // With no ad available for goldVideoId, the board is hidden and m_hasVideo is cleared,
        // which also stops OnUpdate from showing it.
        if (!GlobalVars.Ads.IsGiftAdAvailable(goldVideoId))
        {
            m_videBoard.gameObject.SetActive(false);
            m_hasVideo = false;
            return;
        }
        int num = GlobalVars.Ads.GetAdData<int>(goldVideoId, 5, "number");

        // The label is looked up once on first use and then cached.
        if (m_videoCountDown == null) 
        {
            m_videoCountDown = m_videoADBtn.transform.Find("ContentLabel").GetComponent<UILabel>();
        }
        // In test or no-interval modes the board is forced on with the coin text and m_hasVideo
        // stays false, so the countdown never hides it. Otherwise visibility is left to OnUpdate.
        if (GameEnviroment.Instance.DisableRewardedVideoIntervalControll || GameEnviroment.Instance.TestAD)
        {
            m_videBoard.gameObject.SetActive(true);
            m_videoADBtn.enabled = true;
            m_videoADBtn.SetState(UIButtonColor.State.Normal, false);

            m_videoCountDown.text = string.Format(Localization.Get("TextFreeCoins"), num);
            
            SetHudButtonState(m_videBoard, 0, true);
            m_hasVideo = false;
        }
        else
        {
            m_hasVideo = true;
            m_videoGoldNum = GlobalVars.Ads.GetAdData<int>(goldVideoId, 5, "number");
            SetHudButtonState(m_videBoard, 0, true);
        }
    }

    /// <summary>
    /// Per-frame work after the base update: ticks the countdown labels and hides boards whose
    /// conditions have lapsed.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        if (m_isShowLuckyDrawWatchVideo)
        {
            RefreshLuckyDrawTime();
        }

        #region GiftBag

        // While a login gift can pop, the label shows the gift's remaining active time and hides
        // once that reaches zero. If any condition fails, the whole gift board is hidden.
        if (GameEnviroment.Instance.OpenGift 
            && CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess 
            && m_giftBagCountDownText != null
            && GiftBagManager.Instance.CheckCanPop(GiftBagManager.PopPos.Login))
        {
            if (GiftBagManager.Instance.LeftActiveTime > TimeSpan.Zero)
            {
                m_giftBagCountDownText.gameObject.SetActive(true);
                m_giftBagCountDownText.text = StringHelper.GetTimeCountDownString(GiftBagManager.Instance.LeftActiveTime);
            }
            else
            {
                m_giftBagCountDownText.gameObject.SetActive(false);
            }
        }
        else
        {
            m_giftBoard.gameObject.SetActive(false);
        }

        #endregion
        #region Video
        // While the free-coins countdown runs, the board stays hidden. Once it ends, the button is
        // re-enabled and relabelled with m_videoGoldNum.
        if (m_hasVideo && m_videoCountDown != null)
        {
            if (CountDownManager.Instance.CountDown(Hud_Coins_Key, CountDownManager.CountDownType.Local))
            {
                m_videBoard.gameObject.SetActive(false);
            }
            else
            {
                m_videBoard.gameObject.SetActive(true);
                m_videoADBtn.enabled = true;
                m_videoADBtn.SetState(UIButtonColor.State.Normal, false);
                m_videoCountDown.text = string.Format(Localization.Get("TextFreeCoins"), m_videoGoldNum);
            }
            
        }
        #endregion

        //piggy        
        if (m_piggyBoard != null)
        {
            ShowPiggyCountDown();
        }

        //Halloween
        if (GameEnviroment.Instance.OpenHalloween)
        {
            // The Halloween timer ticks only while the activity is active; when the feature or the
            // activity is off, the board is hidden every frame.
            if (FestivalManager.Instance.halloweenActivity.IsActive)
            {
                ShowHalloweenTime();
            }
            else
            {
                if (tweenHalloweenBoard != null)
                {
                    tweenHalloweenBoard.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (tweenHalloweenBoard != null)
            {
                tweenHalloweenBoard.gameObject.SetActive(false);
            }
        }

        //Christmas
        if (GameEnviroment.Instance.OpenChristmas)
        {
            // The Christmas timer ticks only while the activity is active. The board is updated
            // through RefreshChristmas, which ShowChristmasTime calls once time runs out.
            if (FestivalManager.Instance.christmasActivity.IsActive)
            {
                ShowChristmasTime();
            }
        }

        ShowCollectCountDown();

        ShowChasingCountDown();
    }

    /// <summary>
    /// Builds the stars/max label. The maximum is three stars per stage up to the first blocker at
    /// or beyond the player's progress, plus nine per opened riddle.
    /// </summary>
    private void RefreshTotalStar()
    {
        int totalStar = LocalUser.Current.TotalStar;
        int stageCount = CapsConfig.TotalStageCount;
        // Walks blockers from last to first, lowering stageCount to each blocker stage not below
        // FinishedStageCount, and stops at the first one below. With ascending blockers at 30, 60
        // and 90 and 45 stages finished, stageCount becomes 60, giving 180 stars.
        for (int i = CapsConfig.Blockers.Count - 1; i >= 0; --i)
        {
            if (CapsConfig.Blockers[i].Stage < LocalUser.Current.FinishedStageCount)
            {
                break;
            }

            stageCount = CapsConfig.Blockers[i].Stage;
        }
      
        int totalStarCount = stageCount * 3;

        if (RiddleManager.Singleton != null)
        {
            int riddleStageCount = RiddleManager.Singleton.GetRiddleTotoalCount();
            // Counts down from the riddle total until a riddle's opening stage is within reach.
            // Example: with 4 riddles and only the first 2 open, 2 × 9 = 18 stars are added.
            while (RiddleManager.Singleton.GetOpenStage(riddleStageCount) > LocalUser.Current.FinishedStageCount && riddleStageCount >= 0)
            {
                --riddleStageCount;
            }
            // A count of zero or less adds nothing.
            if (riddleStageCount > 0)
            {
                totalStarCount += riddleStageCount * 3 * 3;
            }
        }

        m_totalStar.text = totalStar + "/" + totalStarCount;
    }

    /// <summary>
    /// The claimable-achievement badge shows only on the map or with no flow, after a successful
    /// login, and when at least one reward can be claimed.
    /// </summary>
    private void RefreshAchievementCount()
    {
        if ((GlobalVars.CurAppFlow == TAppFlow.Map || GlobalVars.CurAppFlow == TAppFlow.None)
            && CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess
            && ArchivementManager.Instance.CanGetRewardAchivementCount > 0)
        {
            m_achivementCount.SetNumberRapid(ArchivementManager.Instance.CanGetRewardAchivementCount);
            m_achivementCount.gameObject.SetActive(true);
        }
        else
        {
            m_achivementCount.gameObject.SetActive(false);
        }
    } 

    private void OnLuckyDrawBtnClick()
    {
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIActivityDraw>());
    }

    /// <summary>
    /// Hides the lucky draw until CustomConfig.OpenLuckyDrawStage is reached. The badge count is
    /// the player's draw-chance items, plus one if a free-spin video can be watched.
    /// </summary>
    private void RefreshLuckyDrawBtn(bool refreshTime = true)
    {
        if (LocalUser.Current.FinishedStageCount < CustomConfig.OpenLuckyDrawStage)
        {
            m_luckDrawBoard.gameObject.SetActive(false);
            return;
        }
        int itemCount = GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemDrawChance);
        if (UIActivityDraw.CanWatchVideo(UIActivityDraw.freeSpin))
            itemCount += 1;

        SetHudButtonState(m_luckDrawBoard, itemCount, false);
        // With refreshTime false it stops after updating the count; this lets RefreshLuckyDrawTime
        // call it without re-entering itself.
        if (!refreshTime)
        {
            return;
        }

        // With something to spend and a free-spin video playable, the label shows the title.
        // Otherwise countdown mode is switched on and OnUpdate keeps the label ticking.
        if (itemCount > 0 && GlobalVars.Ads.CanPlayVideo(UIActivityDraw.freeSpin))
        {
            m_luckyDrawBtnTxt.text = Localization.Get("UIActivityDrawTitle");
        }
        else
        {
            m_isShowLuckyDrawWatchVideo = true;
            RefreshLuckyDrawTime();
        }
    }

    /// <summary>
    /// While LuckyDrawCountDown runs, the label shows its remaining time. When it ends, the count
    /// is refreshed, countdown mode is turned off and the title is restored.
    /// </summary>
    private void RefreshLuckyDrawTime()
    {
        if (CountDownManager.Instance.CountDown("LuckyDrawCountDown", CountDownManager.CountDownType.Local))
        {
            m_luckyDrawBtnTxt.text = CountDownManager.Instance.GetCountDownStr("LuckyDrawCountDown", CountDownManager.CountDownType.Local);
        }
        else
        {
            RefreshLuckyDrawBtn(false);
            m_isShowLuckyDrawWatchVideo = false;
            m_luckyDrawBtnTxt.text = Localization.Get("UIActivityDrawTitle");
        }
    }


    #region Piggy
    /// <summary>
    /// Frame time accumulated toward the next piggy pulse; a negative value adds a pause after each
    /// pulse.
    /// </summary>
    float piggyIconCurrTime = 0;
    /// <summary>
    /// Updates the piggy board from PiggyManager's flags. IsCanOpenPiggy is called before
    /// isPiggyOpen is read, and its return value is not used here.
    /// </summary>
    public void RefreshPiggyBoard()
    {
        if (m_piggyBoard == null)
        {
            return;
        }
        PiggyManager.Instance.IsCanOpenPiggy();
        if (PiggyManager.Instance.isPiggyOpen)
        {
            // A pending clear notice queues UIPiggyClear on the map, and the flag is cleared so
            // the notice is queued once.
            if (PiggyManager.Instance.IsClearCountDown)
            {
                MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIPiggyClear>(), 5);
                PiggyManager.Instance.IsClearCountDown = false;
            }
            m_piggyBoard.gameObject.SetActive(true);

            m_piggyCoin.text = PiggyManager.Instance.GetCoinText();
            // A coin deposit and a full piggy both pulse the board after 0.5 s; IsCoinAdd is reset
            // so each deposit pulses once.
            if (PiggyManager.Instance.IsCoinAdd)
            {
                m_piggyBoard.GetComponent<TweenScale>().delay = 0.5f;
                m_piggyBoard.GetComponent<TweenScale>().PlayForward();
                PiggyManager.Instance.IsCoinAdd = false;
            }

            if (PiggyManager.Instance.IsPiggyFull())
            {
                m_piggyBoard.GetComponent<TweenScale>().delay = 0.5f;
                m_piggyBoard.GetComponent<TweenScale>().PlayForward();
                m_piggyCountDown.gameObject.SetActive(true);
            }
            else
            {
                m_piggyCountDown.gameObject.SetActive(false);
            }
        }
        else
        {
            m_piggyBoard.gameObject.SetActive(false);
        }
    }

    private void OnPiggyBtnClick()
    {
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIPiggyInfo>());
    }

    /// <summary>
    /// Per frame, while the piggy is open and full, shows the time left. When that time reaches
    /// zero or less, it re-runs RefreshPiggyBoard.
    /// </summary>
    private void ShowPiggyCountDown()
    {
        if(PiggyManager.Instance.isPiggyOpen)
        {
            if (PiggyManager.Instance.IsPiggyFull())
            {
                TimeSpan leftTime = PiggyManager.Instance.GetCountDown();
                if (leftTime.CompareTo(TimeSpan.Zero) <= 0)
                {
                    RefreshPiggyBoard();
                }
                else 
                {
                    // Above two days only whole days are shown: 2.5 days shows 2 followed by the
                    // Piggy_Day text, while 1.5 days uses the clock string.
                    if(leftTime.TotalDays > 2) {
                    m_piggyCountDown.text = ((int)leftTime.TotalDays).ToString () + Localization.Get ("Piggy_Day");
                    } else {
                    m_piggyCountDown.text = StringHelper.GetTimeCountDownString(leftTime);
                    }
                }

                //tween
                if (piggyIconCurrTime < piggyIconEffectTime)
                {
                    piggyIconCurrTime += Time.deltaTime;
                }
                else
                {
                    // After piggyIconEffectTime the counter drops to -2 and the pulse replays from
                    // the start with no delay, so pulses repeat every 12 s of accumulated frame
                    // time.
                    piggyIconCurrTime = -2f;
                    m_piggyBoard.GetComponent<TweenScale>().delay = 0f;
                    m_piggyBoard.GetComponent<TweenScale>().ResetToBeginning();
                    m_piggyBoard.GetComponent<TweenScale>().PlayForward();
                }
            }
        }
    }
    #endregion

    #region festival

    /// <summary>
    /// Asks the activity to recompute its active state before reading IsActive, then shows or hides
    /// the board to match.
    /// </summary>
    private void RefreshHalloween()
    {
        if (GameEnviroment.Instance.OpenHalloween)
        {
            FestivalManager.Instance.halloweenActivity.RefreshActive();
            if (FestivalManager.Instance.halloweenActivity.IsActive)
            {
                UIToolkits.SetActive(tweenHalloweenBoard, true);
            }
            else
            {
                UIToolkits.SetActive(tweenHalloweenBoard, false);
            }
        }
        else
        {
            UIToolkits.SetActive(tweenHalloweenBoard, false);
        }
    }

    /// <summary>
    /// Above three days the label shows whole days, so 4.7 days reads 4Days; otherwise it shows a
    /// clock string. At zero or less it re-runs RefreshHalloween to update the board.
    /// </summary>
    private void ShowHalloweenTime()
    {
        if (GameEnviroment.Instance.OpenHalloween)
        {
            TimeSpan leftTime = FestivalManager.Instance.halloweenActivity.GetActivityCountDown();
            if (leftTime.CompareTo(TimeSpan.Zero) <= 0)
            {
                RefreshHalloween();
            }
            else
            {
                if (leftTime.TotalDays > 3)
                {
                    labelHalloween.text = (int)leftTime.TotalDays + "Days";
                }
                else
                {
                    labelHalloween.text = StringHelper.GetTimeCountDownString(leftTime);
                }
            } 
        }
    }

    /// <summary>
    /// Both festival buttons open the same festival map.
    /// </summary>
    private void OnClickHalloween()
    {
        FestivalManager.Instance.ShowFestivalMap();
    }

    /// <summary>
    /// Same pattern as RefreshHalloween, applied to the Christmas activity and its board.
    /// </summary>
    private void RefreshChristmas()
    {
        if (GameEnviroment.Instance.OpenChristmas)
        {
            FestivalManager.Instance.christmasActivity.RefreshActive();
            if (FestivalManager.Instance.christmasActivity.IsActive)
            {
                UIToolkits.SetActive(tweenChristmasBoard, true);
            }
            else
            {
                UIToolkits.SetActive(tweenChristmasBoard, false);
            }
        }
        else
        {
            UIToolkits.SetActive(tweenChristmasBoard, false);
        }
    }

    /// <summary>
    /// Same formatting as ShowHalloweenTime: whole days above three, otherwise a clock string, and
    /// a board refresh at zero or less.
    /// </summary>
    private void ShowChristmasTime()
    {
        if (GameEnviroment.Instance.OpenChristmas)
        {
            TimeSpan leftTime = FestivalManager.Instance.christmasActivity.GetActivityCountDown();
            if (leftTime.CompareTo(TimeSpan.Zero) <= 0)
            {
                RefreshChristmas();
            }
            else
            {
                if (leftTime.TotalDays > 3)
                {
                    labelChristmas.text = (int)leftTime.TotalDays + "Days";
                }
                else
                {
                    labelChristmas.text = StringHelper.GetTimeCountDownString(leftTime);
                }
            } 
        }
    }

    private void OnClickChristmas()
    {
        FestivalManager.Instance.ShowFestivalMap();
    }
    #endregion

    #region subscribe
    /// <summary>
    /// Records the entry point on SubscribeManager before opening UISubscribe, then logs the same
    /// design event to GameAnalytics and Unity Analytics.
    /// </summary>
    private void OnClickSubscribe()
    {
        SubscribeManager.Instance.subscribeFrom = SubscribeManager.SubscribeFrom.confirm_free_active;
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UISubscribe>());
        GA_Wrapper.AddDesignEvent("Subscribe:active_emerge");
        UnityEngine.Analytics.AnalyticsEvent.Custom("Subscribe:active_emerge");
    }

    /// <summary>
    /// The buff board appears only with a valid subscription. The score buff then always shows, and
    /// the color buff only when IsRewardItem is true. With subscriptions off, the board keeps the
    /// state InitMenu gave it.
    /// </summary>
    private void RefreshBuffBoard()
    {
        if(GameEnviroment.Instance.OpenSubscribe)
        {
            if (SubscribeManager.Instance.SubscribeValidity())
            {
                buffBoard.gameObject.SetActive(true);
                buffScoreBtn.gameObject.SetActive(true);
                if (SubscribeManager.Instance.IsRewardItem())
                {
                    buffColorBtn.gameObject.SetActive(true);
                }
                else
                {
                    buffColorBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                buffBoard.gameObject.SetActive(false);
            }
        }
    }

    private void OnClickBuffColor()
    {
        ShowBuffTips(buffColorBtn.transform, Localization.Get("Subscribe_Reward5"));
    }

    private void OnClickBuffScore()
    {
        ShowBuffTips(buffScoreBtn.transform, Localization.Get("Subscribe_Reward4"));
    }

    /// <summary>
    /// Moves the shared tip bubble under the tapped buff button at (96, 10), restarts its scale
    /// tween, and hides it 1 s after the tween finishes. onFinished is cleared first so repeated
    /// taps do not stack hide callbacks.
    /// </summary>
    public void ShowBuffTips(Transform parent,string content)
    {
        labelBuffTips.text = content;
        tweenBuffTips.transform.SetParent(parent,false);
        tweenBuffTips.transform.localPosition = new Vector3(96,10,0);
        tweenBuffTips.gameObject.SetActive(true);
        tweenBuffTips.ResetToBeginning();
        tweenBuffTips.onFinished.Clear();
        tweenBuffTips.AddOnFinished(() => {
            Timer.AddDelayFunc(1f,()=>{
                tweenBuffTips.gameObject.SetActive(false);    
            });
        });
        tweenBuffTips.PlayForward();
    }

    /// <summary>
    /// Shows both buffs whatever the subscription state; the next RefreshBuffBoard can change this
    /// again.
    /// </summary>
    public void ShowBuffBoard()
    {
        buffBoard.gameObject.SetActive(true);
        buffColorBtn.gameObject.SetActive(true);
        buffScoreBtn.gameObject.SetActive(true);
    }

    #endregion

    #region collection

    /// <summary>
    /// CheckActive updates isActive before the board and icon read it. When CheckRewardState
    /// reports a pending reward, UICollectionInfo is queued on the map.
    /// </summary>
    private void RefreshCollectBoard()
    {
        if (GameEnviroment.Instance.OpenCollection)
        {
            CollectionManager.Instance.CheckActive();
            m_collectionBoard.gameObject.SetActive(CollectionManager.Instance.isActive);
            if (CollectionManager.Instance.isActive && m_collectIcon != null)
            {
                m_collectIcon.spriteName = CollectionManager.Instance.GetCurrentIcon();
            }

            //show next id
            if (CollectionManager.Instance.CheckRewardState())
            {
                MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UICollectionInfo>(), 5);
            }
        }
        else
        {
            UIToolkits.SetActive(m_collectionBoard, false);
        }

    }

    /// <summary>
    /// Opens the collection window and logs the click to both analytics services.
    /// </summary>
    private void OnClickCollection()
    {
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UICollectionInfo>());
        GA_Wrapper.AddDesignEvent("crushtime:click_crushtime_window");
        UnityEngine.Analytics.AnalyticsEvent.Custom("crushtime:click_crushtime_window");
    }

    /// <summary>
    /// When the remaining time is exactly zero the board is re-evaluated; otherwise the label shows
    /// the time left.
    /// </summary>
    private void ShowCollectCountDown()
    {
        if(GameEnviroment.Instance.OpenCollection)
        {
            if (CollectionManager.Instance.isActive)
            {
                TimeSpan leftTime = CollectionManager.Instance.GetActiveCountDown();
                if (leftTime.CompareTo(TimeSpan.Zero) == 0)
                {
                    RefreshCollectBoard();
                }
                else
                {
                    m_collectCountDown.text = StringHelper.GetTimeCountDownString(leftTime);
                }
            }
        }
    }

    #endregion

    #region chasing

    private void OnClickChasing()
    {
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIChasingInfo>());
    }

    /// <summary>
    /// Shows the chasing board while active, after RefreshChasingData. Once the chase is finished
    /// or failed, the tip and countdown hide; otherwise the countdown shows only while the key
    /// timer is above zero.
    /// </summary>
    private void RefreshChasingBoard()
    {
        if (GameEnviroment.Instance.OpenChasing)
        {
            ChasingManager.Instance.CheckActive();
            if (ChasingManager.Instance.isActive)
            {
                ChasingManager.Instance.RefreshChasingData();
                m_chasingBoard.gameObject.SetActive(true);
                if (ChasingManager.Instance.IsFinishOrFail())
                {
                    m_chasingTip.gameObject.SetActive(false);
                    UIToolkits.SetActive(m_chasingCountDown, false);
                }
                else
                {
                    m_chasingTip.gameObject.SetActive(true);
                    if(ChasingManager.Instance.GetKeyActiveCountDown().CompareTo(TimeSpan.Zero) > 0)
                    {
                        UIToolkits.SetActive(m_chasingCountDown, true);
                    }
                    else
                    {
                        UIToolkits.SetActive(m_chasingCountDown, false);
                    }
                }
            }
            else
            {
                m_chasingBoard.gameObject.SetActive(false);
            }
        }
        else
        {
            UIToolkits.SetActive(m_chasingBoard, false);
        }

    }

    /// <summary>
    /// Ticks the key countdown: exactly zero re-runs RefreshChasingBoard, above three days shows
    /// whole days, and anything else shows a clock string.
    /// </summary>
    private void ShowChasingCountDown()
    {
        if (GameEnviroment.Instance.OpenChasing)
        {
            if (ChasingManager.Instance.isActive)
            {
                TimeSpan leftTime = ChasingManager.Instance.GetKeyActiveCountDown();
                if (leftTime.CompareTo(TimeSpan.Zero) == 0)
                {
                    RefreshChasingBoard();
                }
                else if(leftTime.TotalDays > 3)
                {
                    m_chasingCountDown.text = ((int)leftTime.TotalDays) + "Days";
                }
                else
                {
                    m_chasingCountDown.text = StringHelper.GetTimeCountDownString(leftTime);
                }
            }
        }
    }
    #endregion

    #endregion
}
