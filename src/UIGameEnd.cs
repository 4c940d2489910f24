/*
 * Runs the window that appears when a stage is lost by running out of moves, a time bomb going
 * off, or both, anchored to the bottom of the screen. The window reads GameLogic's fail reason,
 * decides which continue item applies, and shows one of three layouts: a one-purchase board, a
 * normal board with item, coin and rewarded-video buttons, or the normal board plus a
 * watch-an-ad-for-a-discount hint. OnCreate binds children and click handlers once. RefreshBoard
 * chooses the mode and board, OnShow fills in the alert text, item image and price, and OnUpdate
 * ticks the video cooldown. Each continue that succeeds ends in Add5StepAndResumeGame, while each
 * give-up button goes through OnGameEndLogic, which may show UIGameEndConfirm before GiveUp.
 * Fields such as m_needToBuyItem, m_reducePlusStepCoin, m_lastWatchVideoTime and m_itemimg carry
 * state between these steps.
 */
using System;
using UnityEngine;

public class UIGameEnd : UIWindow
{
    private NumberDrawer m_GoldNum;
    private UILabel m_info;
    /// <summary>
    /// Public, yet RefreshBoard rebinds it to the "Item" sprite of whichever board it activates.
    /// OnShow and Add5StepAndResumeGame then act on that current sprite.
    /// </summary>
    public UISprite m_itemimg;
    public UISprite m_noAdsImg;
    private Transform m_BombAndStep;
    /// <summary>
    /// Set from the fail reason in both OnShow and RefreshBoard. It decides the price from
    /// CalcItemPrice, which inventory item OnPlayWithGold tries to use, and what
    /// Add5StepAndResumeGame grants. Any fail reason other than the three bomb/step cases leaves it
    /// None.
    /// </summary>
    private PurchasedItem m_needToBuyItem;
    private UIButton m_playWithItem;
    private UIButton m_playWithGold;
    //激励视频按钮
    private UIButton m_playWithRewardedVideo;
    private UISprite m_videItem;
    private UILabel m_videoTxt;
    private UILabel m_playWithVideoCountDown;
    private UILabel m_itemNum;
    private Transform m_body;
    /// <summary>
    /// Read from the server flag "WatchDownInterval" on each RefreshBoard. It is multiplied by 60
    /// wherever it is compared with time elapsed since the last video.
    /// </summary>
    private int m_watchVideoCD;
    private Transform m_buy1Board;
    private Transform m_NormalBoard;
    private Transform m_VideoBoard;
    private UIChallengeMap m_map;
    private UIButton m_giveUpChallengeBtn;
    private UIButton m_giveUpBtn;
    private Transform m_watchVideoHintBoard;
    private Transform m_watchVideoHintBoard1;
    private UILabel m_watchADHint;
    private UIButton m_playADBtn;
    private UIButton m_adsDiscountBtn;
    private UILabel m_goldNumWatchVideo;

    private float m_originGiveUpChallengePos;
    //买1个继续的模式
    private bool m_buy1Mode;
    //广告折扣模式
    private bool m_AdOffMode;
    //激励视频可用的模式
    private bool m_RewardedVideoAvailable;
    public static int m_failedCount;
    /// <summary>
    /// Coins subtracted from CalcItemPrice in the ad-discount mode. RefreshBoard resets it to 0 and
    /// then may set it; OnPlayWithDiscount and the hint text in OnPlayAdsDiscount read it.
    /// </summary>
    private int m_reducePlusStepCoin;
    /// <summary>
    /// Static and only read in this class, by Add5StepAndResumeGame, to send an extra analytics
    /// event when a continue follows it being set.
    /// </summary>
    public static bool m_confirmCanceled;
    /// <summary>
    /// Stays 0 until a rewarded video finishes in OnPlayWithVideo. RefreshBoard treats 0 as "never
    /// watched", so the video button starts enabled.
    /// </summary>
    private float m_lastWatchVideoTime;
    //不同皮肤使用不同的广告位
    private string videoId = string.Empty;
    //激励图广告的广告位
    private string chanceVideoId = string.Empty;

    public override UIWindowManager.Anchor GetDefaultAnchor()
    {
        return UIWindowManager.Anchor.Bottom;
    }

    public override void OnCreate()
    {
        base.OnCreate();
        // The three boards are mutually exclusive layouts. RefreshBoard activates exactly one of
        // NormalBoard or Buy1Board, and turns WatchVideoBoard on only in discount mode.
        m_NormalBoard = GetChildComponent<Transform>("NormalBoard");
        m_buy1Board = GetChildComponent<Transform>("Buy1Board");
        m_VideoBoard = GetChildComponent<Transform>("WatchVideoBoard");
        m_watchVideoHintBoard = GetChildComponent<Transform>("WatchVideoHintBoard");
        m_watchADHint = UIToolkits.FindComponent<UILabel>(m_watchVideoHintBoard, "MessageLabel");
        m_playADBtn = UIToolkits.FindComponent<UIButton>(m_watchVideoHintBoard, "PlayVideoBtn");

        // Both the pay button and the item button go to OnPlayWithGold, which first tries to spend
        // an owned item and only falls back to coins if that fails. The button shown only changes
        // the label.
        UIToolkits.AddChildComponentMouseClick(m_NormalBoard, "PlayOnWithPayBtn", OnPlayWithGold);
        UIToolkits.AddChildComponentMouseClick(m_NormalBoard, "PlayOnWithRewardedVideo", OnPlayWithVideo);
        UIToolkits.AddChildComponentMouseClick(m_NormalBoard, "PlayOnWithItem", OnPlayWithGold);
        // The WatchVideoBoard button spends the discounted price, while the hint board's
        // PlayVideoBtn plays the gift ad that unlocks that discount.
        UIToolkits.AddChildComponentMouseClick(m_VideoBoard, "PlayOnWithVideo", OnPlayWithDiscount);
        UIToolkits.AddChildComponentMouseClick(m_watchVideoHintBoard, "PlayVideoBtn", OnPlayAdsDiscount);

        AddChildComponentMouseClick("PlayOnWithBuy1", OnPlayWithBuy1);
        

        m_GoldNum = UIToolkits.FindComponent<NumberDrawer>(m_NormalBoard, "GoldNum");
        m_BombAndStep = UIToolkits.FindComponent<Transform>(m_NormalBoard, "BombAndStep");
        m_info = UIToolkits.FindComponent<UILabel>(mUIObject.transform, "AlertInfo");

        // All three quit buttons share one handler, so the confirm or give-up flow is the same
        // whichever is pressed.
        UIToolkits.AddChildComponentMouseClick(mUIObject.transform, "GiveUpBtn", OnEndGameClicked);
        UIToolkits.AddChildComponentMouseClick(mUIObject.transform, "GiveUpChallengeBtn", OnEndGameClicked);
        UIToolkits.AddChildComponentMouseClick(mUIObject.transform, "ConfirmQuitBtn", OnEndGameClicked);

        m_playWithItem = GetChildComponent<UIButton>("PlayOnWithItem");
        m_playWithGold = GetChildComponent<UIButton>("PlayOnWithPayBtn");
        //激励视频图片
        m_playWithRewardedVideo = GetChildComponent<UIButton>("PlayOnWithRewardedVideo");
        if (m_playWithRewardedVideo != null)
        {
            // These children are only looked up when the rewarded-video button exists. Code that
            // touches them first checks m_playWithRewardedVideo for null.
            m_playWithVideoCountDown = UIToolkits.FindComponent<UILabel>(m_playWithRewardedVideo.transform);
            m_videItem = GetChildComponent<UISprite>("VideoItem");
            m_videoTxt = GetChildComponent<UILabel>("VideoTxt");
        }
        m_itemNum = GetChildComponent<UILabel>("ItemNum");

        m_giveUpChallengeBtn = GetChildComponent<UIButton>("GiveUpChallengeBtn");
        m_giveUpBtn = GetChildComponent<UIButton>("GiveUpBtn");
        // The original y is kept so SetShowMap can place the challenge give-up button at an offset
        // from it without drifting on repeated calls.
        m_originGiveUpChallengePos = m_giveUpChallengeBtn.transform.localPosition.y;

        m_adsDiscountBtn = GetChildComponent<UIButton>("PlayOnWithVideo");
        m_goldNumWatchVideo = UI_Extensions.FindChild<UILabel>(m_adsDiscountBtn.transform, "GoldNumWatchVideo");

        UISprite bg = GetChildComponent<UISprite>("BackBoard");
        // Background is stretched to one unit wider than the application width.
        bg.width = BaseApplication.BaseSingleton.Width + 1;

        // Ad placement ids depend on the skin. Any other skin keeps empty ids, which are then
        // passed to the ad checks in RefreshBoard and the video calls.
        if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
        {
            videoId = "fiveMoves";
            chanceVideoId = "fiveMoves";
        }
        else if(GameEnviroment.Instance.CurSkin == SkinName.DessertCrush)
        {
			videoId = "AddStepVideo";
			chanceVideoId = "avidly_rewardvideo";
		}
    }

    public override void OnHideEffectPlayOver()
    {
        base.OnHideEffectPlayOver();
    }

    public override void OnShowEffectPlayOver()
    {
        base.OnShowEffectPlayOver();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Skip the cooldown work while the window is still animating in or out, or is hidden.
        if (uiWindowState != UIWindowStateEnum.Show)
            return;

        if (m_playWithRewardedVideo != null && m_playWithVideoCountDown.gameObject.activeInHierarchy)
        {
            // Remaining cooldown is the server interval times 60 minus the time since the last
            // video. Example: interval 5 and 100 elapsed gives 300 - 100 = 200 left. The label
            // keeps updating only while it is active in the hierarchy.
            float lastTime = m_watchVideoCD * 60 - (Timer.GetSysTimeSinceStartUp() - m_lastWatchVideoTime);
            m_playWithVideoCountDown.text = StringHelper.GetTimeCountDownString((int)lastTime);
            // When the cooldown runs out, the button is re-enabled here, so the player does not
            // need a RefreshBoard to use the video again.
            if (lastTime <= 0)
            {
                m_playWithVideoCountDown.gameObject.SetActive(false);
                m_playWithRewardedVideo.SetState(UIButtonColor.State.Normal, true);
                m_playWithRewardedVideo.enabled = true;
                m_videoTxt.gameObject.SetActive(true);
            }     
            
        }
    }

    public override void OnShow()
    {
        base.OnShow();

        // 显示广告文案
        if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
        {
            // 文案化
            bool isPromptBox = GlobalVars.Ads.GetAdData<int>(chanceVideoId, 0, "promptBox") > 0;
            // The hint board reference is swapped on every show, and its click handler is set
            // (not added) each time. Whichever board is chosen stays in use for OnEndGameClicked and
            // RefreshBoard.
            if(isPromptBox)
            {
                // The board currently referenced is hidden before the field is reassigned, so that
                // only the chosen one of the two hint boards is ever visible.
                m_watchVideoHintBoard.gameObject.SetActive(false);
                m_watchVideoHintBoard = GetChildComponent<Transform>("WatchVideoHintBoard1");
                UIToolkits.AddChildComponentMouseClick(m_watchVideoHintBoard, "PlayVideoBtn", OnPlayAdsDiscount);
                m_playADBtn = UIToolkits.FindComponent<UIButton>(m_watchVideoHintBoard, "PlayVideoBtn");
            }
            else
            {
                m_watchVideoHintBoard.gameObject.SetActive(false);
                m_watchVideoHintBoard = GetChildComponent<Transform>("WatchVideoHintBoard");
                UIToolkits.AddChildComponentMouseClick(m_watchVideoHintBoard, "PlayVideoBtn", OnPlayAdsDiscount);
                m_playADBtn = UIToolkits.FindComponent<UIButton>(m_watchVideoHintBoard, "PlayVideoBtn");
            }
            // The chosen hint board is switched on here for JellyJam regardless of mode.
            // RefreshBoard only switches it on again in discount mode, and other paths hide it.
            m_watchVideoHintBoard.gameObject.SetActive(true);
        }

        // Stages below 15 record a NoMoreMove hard score for every fail reason, not only step
        // limits.
        if (GlobalVars.CurStageNum < 15)
        {
            LocalUser.Current.ChangeHardScore(HardScores.NoMoreMove);
        }
        //IAP统计用，失败次数
        if (GameEnviroment.Instance.ABTestIncreaseIAP)
        {
            if (GlobalVars.CurStageNum < 15)
            {
                LocalUser.Current.IAPTest_FailedCount1_15++;
                DB.SetInt("IAPTest_FailedCount1_15", LocalUser.Current.IAPTest_FailedCount1_15);
            }
            else if (GlobalVars.CurStageNum < 30)
            {
                LocalUser.Current.IAPTest_FailedCount16_30++;
                DB.SetInt("IAPTest_FailedCount16_30", LocalUser.Current.IAPTest_FailedCount16_30);
            }
        }

        m_needToBuyItem = PurchasedItem.None;
        // Same fail-reason mapping as in RefreshBoard, repeated here because this method also
        // decides which of the pay and item buttons is visible.
        TGameFailReason enFailReason = GameLogic.Singleton.GetFailReason();
        int itemCount = 0;
        switch (enFailReason)
        {
            case TGameFailReason.TimeBombIsBombed:
                m_info.text = Localization.Get("UIBombisBomb");
                // For a bomb-only fail there is never an item-button path: the pay button is
                // always shown, even if bomb items are owned.
                m_itemimg.spriteName = "5MoreMoveBomb";
                m_needToBuyItem = PurchasedItem.ItemAfterGame_PlusBombTime;
                m_itemimg.gameObject.SetActive(true);
                m_BombAndStep.gameObject.SetActive(false);
                m_playWithGold.gameObject.SetActive(true);
                m_playWithItem.gameObject.SetActive(false);
                break;
            // For a combined step and bomb fail, the BombAndStep graphic replaces the single item
            // sprite.
            case TGameFailReason.StepLimitAndTimeBombIsBombed:
                m_info.text = Localization.Get("UIBombisBomb");
                m_itemimg.gameObject.SetActive(false);
                m_BombAndStep.gameObject.SetActive(true);
                m_needToBuyItem = PurchasedItem.ItemAfterGame_PlusBombTimeAndStep;
                m_playWithGold.gameObject.SetActive(true);
                m_playWithItem.gameObject.SetActive(false);
                break;
            case TGameFailReason.StepLimit:
                m_info.text = Localization.Get("UINoMoreMoves");
                m_itemimg.spriteName = PurchasedItem.ItemAfterGame_PlusStep.ToString();
                m_needToBuyItem = PurchasedItem.ItemAfterGame_PlusStep;
                m_itemimg.gameObject.SetActive(true);
                m_BombAndStep.gameObject.SetActive(false);
                // Only the step-limit case checks inventory. If at least one PlusStep item is
                // owned, the item button with its count replaces the pay button.
                itemCount = GameUserItemManager.Instance.GetItemCount(m_needToBuyItem);
                if (itemCount > 0)
                {
                    m_playWithGold.gameObject.SetActive(false);
                    m_playWithItem.gameObject.SetActive(true);
                    m_itemNum.text = itemCount.ToString();

                    // Counts players who have failed this stage three or more times with no win
                    // yet and still own a continue item.
                    if (LocalUser.Current.GameStatistics.GetStageStatistics().FaileCount >=3 
                        && LocalUser.Current.GameStatistics.GetStageStatistics().WinCount == 0)
                    {
                        LocalUser.Current.GameStatistics.Failed3TimesWithItemCount++;
                    }
                }
                else
                {
                    m_playWithGold.gameObject.SetActive(true);
                    m_playWithItem.gameObject.SetActive(false);
                }
                break;
        }
        // Counts the same struggling players who are offered the coin continue and hold more than
        // 90 coins.
        if (m_playWithGold.gameObject.activeInHierarchy
            && LocalUser.Current.GameStatistics.GetStageStatistics().FaileCount >= 3
            && LocalUser.Current.GameStatistics.GetStageStatistics().WinCount == 0
            && LocalUser.Current.Coins > 90)
        {
            LocalUser.Current.GameStatistics.Failed3TimesWithGoldCount++;
        }
        // If the needed item is owned the gold counter shows 0, because OnPlayWithGold will spend
        // the item rather than coins.
        if (GameUserItemManager.Instance.GetItemCount(m_needToBuyItem) > 0)
        {
            m_GoldNum.SetNumberRapid(0);
        }
        else
        {
            m_GoldNum.SetNumberRapid(this.CalcItemPrice());
        }
    }

    public override void OnHide()
    {
        // m_map is only assigned by SetShowMap, so this closes the challenge map only after it has
        // been shown.
        if (m_map != null)
        {
            m_map.HideWindow(true);
        }
    }

    public int CalcItemPrice()
    {
        // Price rises with the number of paid continues this game, and addStepCount is only
        // increased by Add5StepAndResumeGame's default 5-step path. With base 90, the result is 90
        // at count 0, 90*130/90 = 130 at count 1, and 180 at count 2 or more. Integer division
        // rounds down, so a base of 100 gives 144 at count 1.
        int basePrice = CapsConfig.GetItemPrice(m_needToBuyItem);
        if (GameLogic.Singleton.RuntimeStatistics.addStepCount == 0)
        {
            return basePrice;
        }
        if (GameLogic.Singleton.RuntimeStatistics.addStepCount == 1)
        {
            return basePrice * 130 / 90;
        }
        if (GameLogic.Singleton.RuntimeStatistics.addStepCount >= 2)
        {
            return basePrice * 2;
        }
        return basePrice;
    }

    public void RefreshBoard()
    {
        // All mode flags and the reduction are reset first, so every call recomputes the layout
        // from scratch instead of keeping the previous show's mode.
        m_watchVideoCD = ServerFlag.Instance.GetIntFlag("WatchDownInterval");
        m_reducePlusStepCoin = 0;
        m_buy1Mode = false;
        m_RewardedVideoAvailable = false;
        m_AdOffMode = false;
        m_giveUpChallengeBtn.gameObject.SetActive(false);
        m_giveUpBtn.gameObject.SetActive(true);

        TGameFailReason enFailReason = GameLogic.Singleton.GetFailReason();
        // One-purchase mode is only for a step-limit fail by a player who has never paid, owns no
        // PlusStep item and has fewer than 90 coins. It overrides the video and discount modes.
        if (enFailReason == TGameFailReason.StepLimit
            && !LocalUser.Current.GameStatistics.HasPayment
            && GameUserItemManager.Instance.GetItem(PurchasedItem.ItemAfterGame_PlusStep).Count == 0
            && LocalUser.Current.Coins < 90)
        {
            m_buy1Mode = true;
        }

        m_needToBuyItem = PurchasedItem.None;
        switch (enFailReason)
        {
            case TGameFailReason.TimeBombIsBombed:
                m_needToBuyItem = PurchasedItem.ItemAfterGame_PlusBombTime;
                break;
            case TGameFailReason.StepLimitAndTimeBombIsBombed:
                m_needToBuyItem = PurchasedItem.ItemAfterGame_PlusBombTimeAndStep;
                break;
            case TGameFailReason.StepLimit:
                m_needToBuyItem = PurchasedItem.ItemAfterGame_PlusStep;
                break;
        }
        // The rewarded-video button is configured only outside buy1 mode and only for the PlusStep
        // item. For bomb fails it is disabled below.
        if (!m_buy1Mode && m_playWithRewardedVideo != null)
        {
            if (m_needToBuyItem == PurchasedItem.ItemAfterGame_PlusStep)
            {
                if (GlobalVars.Ads.CanPlayVideo(videoId))
                {
                    //根据数据状态，激活或不可以用
                    if (m_lastWatchVideoTime == 0 || Timer.GetSysTimeSinceStartUp() - m_lastWatchVideoTime > m_watchVideoCD * 60)
                    {
                        m_playWithRewardedVideo.SetState(UIButtonColor.State.Normal, true);
                        m_playWithRewardedVideo.enabled = true;
                        m_playWithVideoCountDown.gameObject.SetActive(false);
                        m_RewardedVideoAvailable = true;
                        m_videoTxt.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_playWithRewardedVideo.SetState(UIButtonColor.State.Disabled, true);
                        m_playWithRewardedVideo.enabled = false;
                        m_playWithVideoCountDown.gameObject.SetActive(true);
                        m_videoTxt.gameObject.SetActive(false);
                    }
                }
                else
                {
                    //根据数据状态，激活或不可以用
                    m_playWithRewardedVideo.SetState(UIButtonColor.State.Disabled, true);
                    m_playWithRewardedVideo.enabled = false;
                    m_playWithVideoCountDown.gameObject.SetActive(false);
                    m_videoTxt.gameObject.SetActive(false);
                }
                // 看完视频下载的特效（对应UIGameHead.LogicUpdateStepText）
                if(GlobalVars.Ads.IsDownloadAndWatch(videoId))
                {
                    m_videItem.spriteName = "ItemPreGame_PlusStep";
                    m_videoTxt.text = "FREE";
                }
                else
                {
                    m_videItem.spriteName = "JokeAddStep";
                    m_videoTxt.text = "FREE";
                }
            }
            else
            {
                //根据数据状态，激活或不可以用
                m_playWithRewardedVideo.SetState(UIButtonColor.State.Disabled, true);
                m_playWithRewardedVideo.enabled = false;
                m_playWithVideoCountDown.gameObject.SetActive(false);
            }
        }
        

        // Discount mode needs all of these: no buy1 mode, no rewarded video currently available, a
        // gift ad ready, a step-limit fail, and no paid continue yet this game.
        if (!m_buy1Mode && !m_RewardedVideoAvailable && GlobalVars.Ads.IsGiftAdAvailable(chanceVideoId)
            && m_needToBuyItem == PurchasedItem.ItemAfterGame_PlusStep
            && GameLogic.Singleton.RuntimeStatistics.addStepCount == 0)
        {
            int itemCount = GameUserItemManager.Instance.GetItemCount(m_needToBuyItem);
            // TestAD forces discount mode but skips the reduction calculation, so
            // m_reducePlusStepCoin stays 0 from the reset above unless the JellyJam rule below
            // sets it.
            if (GameEnviroment.Instance.TestAD)
            {
                m_AdOffMode = true;
            }
            else if (LocalUser.Current.FinishedStageCount > CustomConfig.OpenFailWatchVideoStage || GameEnviroment.Instance.DisableRewardedVideoIntervalControll)
            {
                // Real discounts are only offered when no PlusStep item is owned. With items,
                // m_AdOffMode stays false and the normal board is used.
                if (itemCount == 0)
                {
                    m_AdOffMode = true;
                    int basePrice = CalcItemPrice();
                    int cycle = 0;
                    cycle = DB.GetInt("UIGameEndWatchVideoCount");
                    // The stored gift-ad count, raised in OnPlayAdsDiscount, makes the 1st, 3rd
                    // and 6th offers (counts 0, 2, 5) fully free, because the reduction equals the
                    // whole price.
                    if (cycle == 0 || cycle == 2 || cycle == 5)
                    {
                        m_reducePlusStepCoin = basePrice;
                    }
                    else
                    {
                        PayLevel payLevel = LocalUser.Current.GetPayLevel();
                        int coins = LocalUser.Current.Coins;
                        // Unity's integer Random.Range excludes its upper bound, so randomResult
                        // is 0 to 98, and Range(10, 45) gives 10 to 44.
                        int randomResult = UnityEngine.Random.Range(0, 99);
                        // Low-pay-level players below 100 coins get this band first. Everyone else
                        // falls into the coin bands below. Example: a Normal player with 150 coins
                        // skips this branch and uses the under-200 band, where 5 to 94 gives a
                        // reduction of 5 to 14.
                        if ((payLevel == PayLevel.Normal || payLevel == PayLevel.Non) && coins < 100)
                        {
                            if (randomResult < 25)
                            {
                                m_reducePlusStepCoin = basePrice;
                            }
                            else
                            {
                                m_reducePlusStepCoin = UnityEngine.Random.Range(10, 45);
                            }
                        }
                        else if (coins < 30)
                        {
                            if (randomResult < 10)
                            {
                                m_reducePlusStepCoin = basePrice;
                            }
                            else if (randomResult < 30)
                            {
                                m_reducePlusStepCoin = UnityEngine.Random.Range(50, 70);
                            }
                            else
                            {
                                m_reducePlusStepCoin = UnityEngine.Random.Range(10, 20);
                            }
                        }
                        else if (coins < 90)
                        {
                            if (randomResult < 10)
                            {
                                m_reducePlusStepCoin = basePrice;
                            }
                            else if (randomResult < 90)
                            {
                                m_reducePlusStepCoin = UnityEngine.Random.Range(5, 15);
                            }
                            else
                            {
                                m_reducePlusStepCoin = UnityEngine.Random.Range(50, 60);
                            }
                        }
                        else if (coins < 200)
                        {
                            if (randomResult < 5)
                            {
                                m_reducePlusStepCoin = basePrice;
                            }
                            else if (randomResult < 95)
                            {
                                m_reducePlusStepCoin = UnityEngine.Random.Range(5, 15);
                            }
                            else
                            {
                                m_reducePlusStepCoin = UnityEngine.Random.Range(50, 60);
                            }
                        }
                        else
                        {
                            if (randomResult < 1)
                            {
                                m_reducePlusStepCoin = basePrice;
                            }
                            else if (randomResult < 91)
                            {
                                m_reducePlusStepCoin = UnityEngine.Random.Range(5, 15);
                            }
                            else
                            {
                                m_reducePlusStepCoin = UnityEngine.Random.Range(50, 60);
                            }
                        }
                    }
                }
            }
        }

        // Buy1 mode shows only Buy1Board and rebinds the item and no-ads sprites to its children,
        // so later code that touches m_itemimg acts on this board.
        if (m_buy1Mode)
        {
            m_NormalBoard.gameObject.SetActive(false);
            m_buy1Board.gameObject.SetActive(true);
            m_VideoBoard.gameObject.SetActive(false);

            m_itemimg = UIToolkits.FindComponent<UISprite>(m_buy1Board, "Item");
            m_noAdsImg = UIToolkits.FindComponent<UISprite>(m_buy1Board, "RemoveAds");
            UILabel buy1Price = GetChildComponent<UILabel>("Buy1Price");

            if (PaymentManager.GetInstance().GetPaymentItemByIndex(15) != null)
            {
                buy1Price.text = string.Format(Localization.Get("ContinueWith1"), 
                    PaymentManager.GetInstance().GetPaymentItemByIndex(0).GetDefaultSubItem().PriceStr);
            }
            else
            {
                buy1Price.text = string.Format(Localization.Get("ContinueWith1"), "1.00");
            }

            if (m_noAdsImg != null)
            {
                // The no-ads badge is hidden if ads were already removed, or if total purchases
                // plus this bundle's price stay below the configured remove-ads threshold.
                // Otherwise it is shown.
                if (GlobalVars.Ads.HasBuyRemoveAds 
                    || PaymentManager.PurchaseInTotal + PaymentManager.GetInstance().GetPaymentItemByIndex(0).GetDefaultSubItem().Price
                    < GameEnviroment.Instance.PurchaseRemoveAds)
                {
                    m_noAdsImg.gameObject.SetActive(false);
                }
                else
                {
                    m_noAdsImg.gameObject.SetActive(true);
                }
            }
        }
        else if (m_AdOffMode)
        {
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("AddStep:ShowDiscount");
            }
            // The discounted price is prepared now, but WatchVideoBoard's discount button stays
            // hidden until OnPlayAdsDiscount's callback swaps it in for the play-ad button.
            m_watchADHint.text = Localization.Get("UIGameEndAdHint");
            m_NormalBoard.gameObject.SetActive(true);
            m_buy1Board.gameObject.SetActive(false);
            m_VideoBoard.gameObject.SetActive(true);

            m_itemimg = UIToolkits.FindComponent<UISprite>(m_NormalBoard, "Item");

            m_watchVideoHintBoard.gameObject.SetActive(true);
            m_playADBtn.gameObject.SetActive(true);
            m_adsDiscountBtn.gameObject.SetActive(false);

            int basePrice = CalcItemPrice();
            // JellyJam always makes the discount the full price, so the label reads 0 and
            // OnPlayWithDiscount skips the coin spend.
            if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
            {
                m_reducePlusStepCoin = basePrice;
            }
            // Displayed price is the price minus the reduction. Example: 130 - 12 shows 118.
            m_goldNumWatchVideo.text = (basePrice - m_reducePlusStepCoin).ToString();
        }
        else
        {
            m_NormalBoard.gameObject.SetActive(true);
            m_buy1Board.gameObject.SetActive(false);
            m_VideoBoard.gameObject.SetActive(false);

            m_itemimg = UIToolkits.FindComponent<UISprite>(m_NormalBoard, "Item");
        }
    }

    private void SetShowMap()
    {
        m_giveUpChallengeBtn.gameObject.SetActive(true);
        m_giveUpBtn.gameObject.SetActive(false);

        m_map = UIWindowManager.Singleton.GetUIWindow<UIChallengeMap>();
        m_map.ShowGameEnd();
        m_map.Refresh(false);
        m_map.RefreshRank();
        // Y is the screen height minus 1136 plus the saved original y. Example: height 1236 and
        // original -400 place the button at -300.
        UI_Extensions.LocalPositionY(m_giveUpChallengeBtn.transform, (BaseApplication.BaseSingleton.Height - 1136) + m_originGiveUpChallengePos);
    }

    private void OnEndGameClicked()
    {
        // The hint board is closed before leaving so that it does not stay over the confirm window
        // or the failure flow.
        if (m_watchVideoHintBoard.gameObject.activeSelf)
        {
            m_watchVideoHintBoard.gameObject.SetActive(false);
        }
        AudioController.Play("Button");
        OnGameEndLogic();
    }

    private void OnGameEndLogic()
    {
        // A bomb fail never offers the confirm window: the popup closes, and GiveUp waits for the
        // delay returned by the bomb animation call.
        if (GameLogic.Singleton.GetFailReason() == TGameFailReason.TimeBombIsBombed || GameLogic.Singleton.GetFailReason() == TGameFailReason.StepLimitAndTimeBombIsBombed)
        {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);
            Timer.AddDelayFunc(GameLogic.Singleton.PlayTimeBombBombedAnimation(), GiveUp);
        }
        else if (FestivalManager.Instance.isFestivalMode && FestivalManager.Instance.CurrentActivity is ChristmasActivity)
        {
            // Christmas festival mode always asks for confirmation if the window exists, passing
            // this window's video cooldown state and continue handlers so that a continue from
            // there goes through the same paths.
            var ui = UIWindowManager.Singleton.GetUIWindow<UIGameEndConfirm>();
            if (ui != null)
            {
                ui.SetVideoState(m_lastWatchVideoTime, m_watchVideoCD, videoId);
                ui.SetButtonEvent(GiveUp, OnPlayWithGold, OnPlayWithVideo);
                ui.ShowFestival();
                BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(ui);
            }
            else
            {
                GiveUp();
            }
        }
        else if (CollectionManager.Instance.tempCount > 0)
        {
            // When a temporary collection is pending, only the first entry of CollectColor is
            // shown with tempCount.
            TBlockColor color = CollectionManager.Instance.CollectColor[0];
            var ui = UIWindowManager.Singleton.GetUIWindow<UIGameEndConfirm>();
            if (ui != null)
            {
                ui.SetVideoState(m_lastWatchVideoTime, m_watchVideoCD, videoId);
                ui.SetButtonEvent(GiveUp, OnPlayWithGold, OnPlayWithVideo);
                ui.ShowCollection(color, CollectionManager.Instance.tempCount);
                BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(ui);
            }
            else
            {
                GiveUp();
            }
        }
        else
        {
            int leftCount = 0;
            int colorIndex = -1;
            // The scan finds whether exactly one collect target is unfinished. Example: targets
            // [10,0,5] with progress [10,0,2] give only index 2, with 3 left. A second unfinished
            // target resets colorIndex to -1, which leads to GiveUp.
            for (int i = 0; i < GameLogic.Singleton.PlayingStageData.CollectCount.Length; i++)
            {
                if (GlobalVars.CurStageData.CollectCount[i] == 0)
                    continue;
                if (GlobalVars.CurStageData.CollectCount[i] == GameLogic.Singleton.PlayingStageData.CollectCount[i])
                    continue;
                if (colorIndex == -1)
                {
                    leftCount = GlobalVars.CurStageData.CollectCount[i] - GameLogic.Singleton.PlayingStageData.CollectCount[i];
                    colorIndex = (int)GlobalVars.CurStageData.CollectColors[i];
                }
                else
                {
                    colorIndex = -1;
                    break;
                }
            }
            TBlockColor color = (TBlockColor)colorIndex;
            var ui = UIWindowManager.Singleton.GetUIWindow<UIGameEndConfirm>();
            // Confirmation is offered only when a single target is short by 3 or fewer. Otherwise,
            // or if the window is missing, the player gives up directly.
            if (colorIndex > -1 && ui != null && leftCount <= 3)
            {
                ui.SetVideoState(m_lastWatchVideoTime, m_watchVideoCD, videoId);
                ui.SetButtonEvent(GiveUp, OnPlayWithGold, OnPlayWithVideo);
                ui.ShowNormal(color, leftCount);
                BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(ui);
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("AddStep:ShowQuitConfirm");
                }
            }
            else
            {
                GiveUp();
            }
        }
    }

    /// <summary>
    /// Static, so it can be handed to UIGameEndConfirm and Timer as a plain callback. It resumes
    /// the paused game only to play the end animation and the failure flow.
    /// </summary>
    private static void GiveUp()
    {
        HudManager.Instance.JustShowMainMenu();
        GameLogic.Singleton.ResumeGame(true);
        GameLogic.Singleton.PlayEndGameAnim(false);
        GameLogic.Singleton.HideUI(true);
        UIWindowManager.Singleton.GetUIWindow<UIStageTarget>().Mode = UIStageTarget.TargetMode.GameFailed;

        if (GameEnviroment.Instance.ABTestIncreaseIAP)
        {
            // The A/B step-change counter only moves up toward zero, and only while it is
            // negative. Each step is saved at once.
            if (LocalUser.Current.IAPTest_StepChange < 0)
            {
                LocalUser.Current.IAPTest_StepChange++;
                DB.SetInt("IAPTest_StepChange", LocalUser.Current.IAPTest_StepChange);
            }
        }

        if (GlobalVars.UseSFX)
        {
            AudioController.PauseMusic();
            AudioController.Play("GameFailed");
            Timer.AddDelayFunc(2, () => { AudioController.UnpauseMusic(2); });
        }
        // The stage-target banner is shown in GameFailed mode and hides itself 0.3 after its show
        // callback fires.
        UIWindowManager.Singleton.GetUIWindow<UIStageTarget>().ShowWindow(() =>
        {
            Timer.AddDelayFunc(0.3f, () => { UIWindowManager.Singleton.GetUIWindow<UIStageTarget>().HideWindow(true); });
        });

        // After 1.3 the next screen is chosen: challenge mode gets the challenge stage UI,
        // festival mode records the failure and returns to the festival map, and any other mode
        // gets the retry UI.
        Timer.AddDelayFunc(1.3f, () =>
        {
            if(GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
            {
                GameState.Instance.PopUpChallengeStageUI(true);
            }
            else
            {
                if (FestivalManager.Instance.isFestivalMode)
                {
                    FestivalManager.Instance.LevelFail();
                    FestivalManager.Instance.ShowFestivalMap();
                    return;
                }
                GameState.Instance.PopUpRetryUI(true);
            }
        });
    }

    /// <summary>
    /// The default of 5 is the paid continue. Only step == 5 raises addStepCount, which raises the
    /// next CalcItemPrice, and feeds the IAP counters. The video path passes 2 or 3, so it neither
    /// raises the price nor counts as coin use.
    /// </summary>
    private void Add5StepAndResumeGame(int step = 5)
    {
        if (m_confirmCanceled && GameEnviroment.Instance.EnableGA)
        {
            GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("AddStep:AddStepAfterConfirmCanceled");
        }

        if(step == 5)
        {
            GameLogic.Singleton.RuntimeStatistics.addStepCount++;
        }
        switch (m_needToBuyItem)
        {
            // A combined fail grants the same number both to moves and to the bomb countdown.
            case PurchasedItem.ItemAfterGame_PlusBombTimeAndStep:
                {
                    GameLogic.Singleton.AddStep(step);
                    GameLogic.Singleton.AddTimeBombCountDownStep(step);
                    break;
                }
            case PurchasedItem.ItemAfterGame_PlusStep:
                {
                    // Both branches set m_extraStepAdded and call AddStep, but challenge mode
                    // calls AddStep first and normal mode sets the field first.
                    if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
                    {
                        GameLogic.Singleton.AddStep(step);
                        GameLogic.Singleton.m_extraStepAdded = step;
                    }
                    else
                    {
                        GameLogic.Singleton.m_extraStepAdded = step;
                        GameLogic.Singleton.AddStep(step);
                    }
                    break;
                }
            case PurchasedItem.ItemAfterGame_PlusBombTime:
                {
                    GameLogic.Singleton.AddTimeBombCountDownStep(step);
                    break;
                }
            // With no matched item, only m_extraStepAdded is set, so the add-step animation below
            // still plays without AddStep being called.
            default:
            {
                GameLogic.Singleton.m_extraStepAdded = step;
                break;
            }
        }

        // The fail reason is cleared so that a later fail is read fresh and earlier handlers do
        // not see a stale reason.
        GameLogic.Singleton.SetGameFailReason(TGameFailReason.None);

        UIButton objUIButton = UIButton.current;
        // m_extraStepAdded above zero triggers the add-step animation, the move-counter refresh
        // and hiding of the current item sprite. A bomb-only continue leaves it as GameLogic had
        // it.
        if (GameLogic.Singleton.m_extraStepAdded > 0)
        {
            GameLogic.Singleton.PlayAddStepAnim();
            GameLogic.Singleton.SetGameFlow(TGameFlow.EGameState_Playing);
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, true);
            UIWindowManager.Singleton.GetUIWindow<UIGameHead>().OnChangeStep(0);
            m_itemimg.gameObject.SetActive(false);
        }
        else
        {
            GameLogic.Singleton.SetGameFlow(TGameFlow.EGameState_Playing);
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, true);
        }

        if (step == 5)
        {
            //IAP统计用
            if (GlobalVars.CurStageNum < 15)
            {
                LocalUser.Current.IAPTest_UseCoinsIn1_15++;
                DB.SetInt("IAPTest_UseCoinsIn1_15", LocalUser.Current.IAPTest_UseCoinsIn1_15);
            }
            else if (GlobalVars.CurStageNum < 30)
            {
                LocalUser.Current.IAPTest_UseCoinsIn16_30++;
                DB.SetInt("IAPTest_UseCoinsIn16_30", LocalUser.Current.IAPTest_UseCoinsIn16_30);
            }
            else if (GlobalVars.CurStageNum < 40)
            {
                LocalUser.Current.IAPTest_UseCoinsIn31_40++;
                DB.SetInt("IAPTest_UseCoinsIn31_40", LocalUser.Current.IAPTest_UseCoinsIn31_40);
            }
        }

        // Whatever the branch, play resumes with the main HUD shown.
        HudManager.Instance.JustShowMainMenu();
        GameLogic.Singleton.ResumeGame(true);
    }

    private void OnPlayWithBuy1()
    {
        // The popup closes before the store purchase starts. Steps are only granted inside
        // BuyGiftBag's callback for bundle 11.
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);

        // 添加一些细分的埋点
        PaymentManager.GetInstance().CartType = "UIGameEnd";

        UIWindowManager.Singleton.GetUIWindow<UIStore>().BuyGiftBag(11, () =>
        {
            Add5StepAndResumeGame();
            // The bottom bar's item buttons are refreshed only if it is visible.
            UIGameBottom UIIngameBottom = UIWindowManager.Singleton.GetUIWindow<UIGameBottom>();
            if (UIIngameBottom.Visible)
            {
                UIIngameBottom.UpdateItemButtons();
            }
        });
    }

    private void OnPlayWithVideo()
    {
        GlobalVars.Ads.ShowVideo(() =>
        {
            // The watch time is stored before anything else. It drives the cooldown in
            // RefreshBoard and OnUpdate and is passed to UIGameEndConfirm.
            m_lastWatchVideoTime = Timer.GetSysTimeSinceStartUp();
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("AddStep:AddStepsWithRewardedVideo");
            }
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);
            // Download-and-watch videos grant 3 moves and plain videos grant 2.
            if (!GlobalVars.Ads.IsDownloadAndWatch(videoId))
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Ads:AddStepWithRewardedVideo");
                UnityEngine.Analytics.AnalyticsEvent.Custom("Ads:AddStepWithRewardedVideo");
                Add5StepAndResumeGame(2);
            }
            else
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Ads:AddStepWithRewardedDownload");
                UnityEngine.Analytics.AnalyticsEvent.Custom("Ads:AddStepWithRewardedDownload");
                Add5StepAndResumeGame(3);
            }
            UIGameBottom UIIngameBottom = UIWindowManager.Singleton.GetUIWindow<UIGameBottom>();
            if (UIIngameBottom.Visible)
            {
                UIIngameBottom.UpdateItemButtons();
            }
        }, videoId);
    }

    private void OnPlayWithDiscount()
    {
        // Price and reduction are recomputed at click time with the same rule RefreshBoard used.
        // Example: 90 - 90 = 0 is granted without a coin spend, while 90 - 10 = 80 must be paid.
        int basePrice = CalcItemPrice() - m_reducePlusStepCoin;
        if (basePrice == 0 || PaymentManager.GetInstance().ConsumeCoins(basePrice))
        {
            Add5StepAndResumeGame();
            LocalUser.Current.GameStatistics.MaxUse5MoreStepInGame++;
            if (GameEnviroment.Instance.EnableGA)
            {
                if (basePrice == 0)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("AddStep:AddStepsFree");
                }
                else
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("AddStep:AddStepsWithDiscount", m_reducePlusStepCoin);
                }
            }

            if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal)
            {
                string stageType = string.Format("{0}Stage", GlobalVars.CurStageNum);
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("BuyItemByItem:" + m_needToBuyItem.ToString(), basePrice);
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("BuyItemByStage:" + stageType, basePrice);
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", basePrice, "InGame",
                      m_needToBuyItem.ToString());
            }
            else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
            {
                string levelType = string.Format("{0}Stage", RiddleManager.Singleton.GetCurrentRiddleId());
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Riddle:BuyItem:" + m_needToBuyItem.ToString(), basePrice);
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Riddle:BuyItemInStage:" + levelType, basePrice);
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", basePrice, "InRiddle",
                      m_needToBuyItem.ToString());
            }
            else
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Challenge:BuyItem" + m_needToBuyItem.ToString(), basePrice);
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Challenge:BuyItemInStage" + (ChallengeManager.CurrChallengeProgress + 1), basePrice);
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", basePrice, "InChallenge",
                      m_needToBuyItem.ToString());
            }

            // A WatchRewardedVideo pay score of 0 is recorded after any successful discount
            // continue, free or paid.
            LocalUser.Current.ChangePayScore(PayScores.WatchRewardedVideo, 0);
        }
        else
        {
            // If there are not enough coins, the store opens on the coin tab with a cart type
            // naming the game mode, and the player stays on this window.
            if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
            {
                PaymentManager.GetInstance().CartType = "UIGameEnd-Riddle";
            }
            else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
            {
                PaymentManager.GetInstance().CartType = "UIGameEnd-Challenge";
            }
            else
            {
                PaymentManager.GetInstance().CartType = "UIGameEnd-Normal";
            }
            GameState.Instance.PopUpStoreUI(UIStore.StoreTab.COIN);
        }
    }

    private void OnPlayWithGold()
    {
        // The continue only proceeds when the flow is End, or Playing with a step limit of 0 in
        // either stage data. In any other case the popup just closes with no cost or reward.
        if ((GameLogic.Singleton.GetGameFlow() == TGameFlow.EGameState_Playing &&
             GlobalVars.CurStageData.StepLimit > 0 &&
             GameLogic.Singleton.PlayingStageData.StepLimit > 0) ||
            (GameLogic.Singleton.GetGameFlow() != TGameFlow.EGameState_End &&
             GameLogic.Singleton.GetGameFlow() != TGameFlow.EGameState_Playing))
        {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, true);
            return;
        }

        GameUserItemManager.ItemEvent = "GameEnd";
        // An owned item is used before any coins are spent. The stats counter below only fires
        // when the fail count is exactly 3.
        if (GameUserItemManager.Instance.UseItem(m_needToBuyItem, 1))
        {
            Add5StepAndResumeGame();
            LocalUser.Current.GameStatistics.MaxUse5MoreStepInGame++;
            if (LocalUser.Current.GameStatistics.GetStageStatistics().FaileCount == 3
                && LocalUser.Current.GameStatistics.GetStageStatistics().WinCount == 0)
            {
                LocalUser.Current.GameStatistics.UseAddStepItemAfterFail3Times++;
            }
        }
        else
        {
            // Price is taken before Add5StepAndResumeGame raises addStepCount, so the analytics
            // event name uses addStepCount + 1 to number this purchase.
            int basePrice = CalcItemPrice();
            if (PaymentManager.GetInstance().ConsumeCoins(basePrice))
            {
                if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
                {
                    ChallengeManager.CostCoinsInChallenge += basePrice;
                }
                if (GlobalVars.UseSFX)
                {
                    AudioController.Play("Purchase");
                }
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Item:BuyAddStep" + (GameLogic.Singleton.RuntimeStatistics.addStepCount + 1), basePrice);
                    // Paying full price while the discount offer was on screen is tracked
                    // separately.
                    if (m_AdOffMode)
                    {
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("AddStep:IgnoreDiscount");
                    }

                    if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal)
                    {
                        string stageType = string.Format("{0}Stage", GlobalVars.CurStageNum);
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("BuyItemByItem:" + m_needToBuyItem.ToString(), basePrice);
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("BuyItemByStage:" + stageType, basePrice);
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", basePrice, "InGame",
                              m_needToBuyItem.ToString());
                    }
                    else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
                    {
                        string levelType = string.Format("{0}Stage", RiddleManager.Singleton.GetCurrentRiddleId());
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Riddle:BuyItem:" + m_needToBuyItem.ToString(), basePrice);
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Riddle:BuyItemInStage:" + levelType, basePrice);
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", basePrice, "InRiddle",
                              m_needToBuyItem.ToString());
                    }
                    else
                    {
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Challenge:BuyItem" + m_needToBuyItem.ToString(), basePrice);
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Challenge:BuyItemInStage" + (ChallengeManager.CurrChallengeProgress + 1), basePrice);
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", basePrice, "InChallenge", 
                            m_needToBuyItem.ToString());
                    }
                }
                // The purchase and the use of one item are recorded with TDGAItem, even though no
                // inventory item is consumed on this path.
                TDGAItem.OnPurchase(m_needToBuyItem.ToString(), 1, basePrice);
                TDGAItem.OnUse(m_needToBuyItem.ToString(), 1);

                Add5StepAndResumeGame();
                if (LocalUser.Current.GameStatistics.GetStageStatistics().FaileCount == 3
                    && LocalUser.Current.GameStatistics.GetStageStatistics().WinCount == 0)
                {
                    LocalUser.Current.GameStatistics.UseGoldAfterFail3Times++;
                }
                LocalUser.Current.GameStatistics.MaxUse5MoreStepInGame++;
            }
            else
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("OpenShop:NotEnoughMoney");
                }
                if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
                {
                    PaymentManager.GetInstance().CartType = "UIGameEnd-Riddle";
                }
                else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
                {
                    PaymentManager.GetInstance().CartType = "UIGameEnd-Challenge";
                }
                else
                {
                    PaymentManager.GetInstance().CartType = "UIGameEnd-Normal";
                }
                GameState.Instance.PopUpStoreUI(UIStore.StoreTab.COIN);
            }
        }
    }

    private void OnPlayAdsDiscount()
    {
        
        GlobalVars.Ads.ShowGiftAd(() =>
        {
            //计算广告次数
            if (!DB.HasKey("UIGameEndWatchVideoCount"))
            {
                DB.SetInt("UIGameEndWatchVideoCount", 1);
            }
            else
            {
                DB.SetInt("UIGameEndWatchVideoCount", DB.GetInt("UIGameEndWatchVideoCount") + 1);
            }
            m_NormalBoard.gameObject.SetActive(false);
            // A reduction of exactly 90 shows the free text. Any other value, including a
            // full-price reduction that is not 90, shows the discount amount.
            if (m_reducePlusStepCoin == 90)
            {
                m_watchADHint.text = Localization.Get("UIGameEndAdFree");
            }
            else
            {
                m_watchADHint.text = string.Format(Localization.Get("UIGameEndAdDiscount"), m_reducePlusStepCoin);
            }

            // The play-ad button is swapped for the discount button on WatchVideoBoard, which
            // spends the reduced price through OnPlayWithDiscount. The hint board is then closed.
            m_adsDiscountBtn.gameObject.SetActive(true);
            m_playADBtn.gameObject.SetActive(false);

            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Ads:GetStepDiscount");
                UnityEngine.Analytics.AnalyticsEvent.Custom("Ads:GetStepDiscount");
            }
            m_watchVideoHintBoard.gameObject.SetActive(false);
        }, chanceVideoId);
    }
}
