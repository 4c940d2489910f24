/*
 * Picks, shows and sells limited-time gift offers, with one current offer per pop position slot.
 * Offer definitions come from a cloud bucket in Init, or from a local text file in LocalInit. Each
 * slot's chosen offer, start time, pop count and video progress are saved to DB under keys
 * suffixed with the slot number, so they survive restarts. PopGift either re-shows the slot's
 * current offer or draws a random offer that passes MatchCondition, and it records the shown slot
 * in m_currentPopPos; CurrentGift and the timing properties all read through that field.
 * BuyGiftBag and ProcessBuyGiftBag then charge by video or payment and grant rewards, and Update
 * frees a slot once its offer's active time and cooldown have run out.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Analytics;

using Newtonsoft.Json;

using BestHTTP;
using BestHTTP.Caching;

using GameAnalyticsSDK.Wrapper;

/// <summary>
/// Holds one current offer per slot in m_currentGiftBags, indexed by PopPos value; the restore and
/// clear loops cover Login through CloseUI only.
/// </summary>
public class GiftBagManager : BaseManager
{
    /// <summary>
    /// Slot positions for offers. The int value is the array index, the suffix of the DB keys, and
    /// the value matched against CloudGiftBag.PopPosition. Max sizes the slot array and ends the
    /// slot loops; Home comes after Max, so those loops never visit it.
    /// </summary>
    public enum PopPos
    {
        None,   //没有推荐
        Login,  //启动游戏
        GameToMap,  //游戏胜利后
        GameFail,   //游戏失败
        CloseUI,    //关闭拐点界面时
        Max,
        Home,
    }

    /// <summary>
    /// Set once by the constructor; a second construction throws.
    /// </summary>
    public static GiftBagManager Instance;

    /// <summary>
    /// Per-slot DB key prefixes with the slot's int value appended, e.g. KEY_GIFT_ID + 2 for the
    /// GameToMap slot.
    /// </summary>
    private const string KEY_POP_COUNT = "CurrentGiftBagPopCount_";
    private const string KEY_GIFT_ID = "CurrentGiftBagId_";
    private const string KEY_START_TIME = "StartGiftTime_";
    private const string KEY_PLAY_VIDEO_TIME = "GiftPackVideoPlayTime_";
    private const string KEY_PLAY_VIDEO_COUNT = "GiftPackVideoPlayCount_";

    /// <summary>
    /// Every offer definition from cloud or local config. It is replaced wholesale on each load,
    /// and emptied when the cloud list is empty or the download fails.
    /// </summary>
    public List<CloudGiftBag> GiftBags = new List<CloudGiftBag>();

    /// <summary>
    /// Registration time from the RegDay DB entry, used by the RegDay test in MatchCondition.
    /// </summary>
    private DateTime m_regTime;
    private float m_unsetPopAdsTime;
    /// <summary>
    /// Current offer per slot; null means the slot is free and PopGift may draw a new offer for it.
    /// </summary>
    private CloudGiftBag[] m_currentGiftBags = new CloudGiftBag[(int)PopPos.Max];
    /// <summary>
    /// Slot the UI is currently showing; CurrentGift and the timing properties depend on it, and
    /// None makes them return null or zero.
    /// </summary>
    private PopPos m_currentPopPos = PopPos.None;
    private System.Action m_buyGiftCallback;
    /// <summary>
    /// Shared generator for the uniform random pick among qualifying offers.
    /// </summary>
    private System.Random m_seed = new System.Random();
    /// <summary>
    /// Ad placement id passed to the video ad calls; it stays empty unless the JellyJam skin sets
    /// it in Init.
    /// </summary>
    private string adid = string.Empty;

    public GiftBagManager() : base()
    {
        if (GiftBagManager.Instance == null)
        {
            GiftBagManager.Instance = this;
        }
        else
        {
            throw new Exception("重复的单例GiftBagManager");
        }
    }

    public override void Reload()
    {
    }

    /// <summary>
    /// Restores offers from the bundled NewGiftBag text file; does nothing when gifts are disabled.
    /// Unlike Init, it neither runs Update nor triggers a login pop.
    /// </summary>
    private void LocalInit()
    {
        if (!GameEnviroment.Instance.OpenGift)
        {
            return;
        }

        string content = ResourceManager.Singleton.LoadTextFile("NewGiftBag");

        if (!string.IsNullOrEmpty(content))
        {
            GiftBags = JsonConvert.DeserializeObject<List<CloudGiftBag>>(content);
            // Restores each slot's saved offer by Id. A saved Id with no matching offer has all
            // five keys of that slot deleted, so the slot starts free.
            for (PopPos i = PopPos.Login; i < PopPos.Max; i++)
            {
                if (DB.HasKey(KEY_GIFT_ID + i.ToInt()))
                {
                    m_currentGiftBags[(int)i] = GiftBags.FirstOrDefault(p => p.Id == DB.GetInt(KEY_GIFT_ID + i.ToInt()));
                    if (m_currentGiftBags[(int)i] != null)
                    {
                        // Missing start or video time keys fall back to DateTime.MinValue, which
                        // makes the offer count as long expired and its video cooldown as never
                        // started.
                        m_currentGiftBags[(int)i].activeTime = new DateTime(DB.GetLong(KEY_START_TIME + i.ToInt(), DateTime.MinValue.Ticks));
                        m_currentGiftBags[(int)i].popCount = DB.GetInt(KEY_POP_COUNT + i.ToInt());
                        m_currentGiftBags[(int)i].watchAdsTime = new DateTime(DB.GetLong(KEY_PLAY_VIDEO_TIME + i.ToInt(), DateTime.MinValue.Ticks));
                    }
                    else
                    {
                        DB.DeleteKey(KEY_GIFT_ID + i.ToInt());
                        DB.DeleteKey(KEY_START_TIME + i.ToInt());
                        DB.DeleteKey(KEY_POP_COUNT + i.ToInt());
                        DB.DeleteKey(KEY_PLAY_VIDEO_TIME + i.ToInt());
                        DB.DeleteKey(KEY_PLAY_VIDEO_COUNT + i.ToInt());
                    }
                }
            }

            foreach (var tmpItem in GiftBags)
            {
                // Rewards is parsed from the Content string here; ProcessBuyGiftBag grants from
                // Rewards, so this must run before any purchase.
                tmpItem.Rewards = CapsConfig.TranslateStrToRewards(tmpItem.Content);
            }
            StartCacheImg();
        }
    }

    public CloudGiftBag CurrentGift
    {
        get
        {
            if (m_currentPopPos == PopPos.None)
            {
                return null;
            }
            return m_currentGiftBags[(int)m_currentPopPos];
        }
    }

    /// <summary>
    /// Raw slot lookup with no expiry or purchase check; PopPos.None returns slot 0.
    /// </summary>
    public CloudGiftBag GetCurrent(GiftBagManager.PopPos pos)
    {
        return m_currentGiftBags[(int)pos];
    }

    public bool CheckCanPop(GiftBagManager.PopPos pos)
    {
        // HasBuyNewGiftBags is indexed directly by offer Id, so Ids must stay within that array's
        // length. An offer past its hours is not offered again.
        if (m_currentGiftBags[(int)pos] != null && LocalUser.Current.HasBuyNewGiftBags[(int)m_currentGiftBags[(int)pos].Id] == 0
            && m_currentGiftBags[(int)pos].activeTime.AddHours(m_currentGiftBags[(int)pos].Duration) > GlobalVars.TimeNow)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: activeTime 10:00 with Duration 2 ends at 12:00, so at 11:30 this is 30 minutes.
    /// After 12:00 it goes negative, which Update treats as expired.
    /// </summary>
    public TimeSpan LeftActiveTime
    {
        get
        {
            if (CurrentGift == null)
            {
                return TimeSpan.Zero;
            }
            return CurrentGift.activeTime.AddHours(CurrentGift.Duration) - GlobalVars.TimeNow;
        }
    }

    /// <summary>
    /// Cooldown runs on from the end of the active window: with activeTime 10:00, Duration 2 and CD
    /// 22, the slot is held until 10:00 the next day. The value is negative once that has passed.
    /// </summary>
    public TimeSpan LeftCDTime
    {
        get
        {
            if (CurrentGift == null)
            {
                return TimeSpan.Zero;
            }
            return CurrentGift.activeTime.AddHours(CurrentGift.Duration + CurrentGift.CD) - GlobalVars.TimeNow;
        }
    }

    /// <summary>
    /// For video offers Price is read as minutes between ads: watched at 10:00 with Price 30 gives
    /// 30 minutes at 10:00 and zero at 10:30. An offer never watched (MinValue) returns zero.
    /// </summary>
    public TimeSpan AdsCDTime
    {
        get
        {
            if (CurrentGift == null)
            {
                return TimeSpan.Zero;
            }
            if (CurrentGift.watchAdsTime == DateTime.MinValue)
            {
                return TimeSpan.Zero;
            }
            return CurrentGift.watchAdsTime.AddMinutes(CurrentGift.Price) - GlobalVars.TimeNow;
        }
    }

    public int WatchCount
    {
        get
        {

            if (CurrentGift == null)
            {
                return 0;
            }

            // Keyed by the offer's own PopPosition; returns -1, not 0, when the key is missing.
            return DB.GetInt(KEY_PLAY_VIDEO_COUNT + CurrentGift.PopPosition, -1);
        }
    }

    public bool HasBuyCurrent
    {
        get
        {
            // Assumes CurrentGift is not null; Update checks that before reaching here.
            return LocalUser.Current.HasBuyNewGiftBags[(int)CurrentGift.Id] > 0;
        }
    }

    public bool IsGiftPackAdsReady()
    {
        // Asks the ad layer whether a video for adid can be played now.
        return GlobalVars.Ads.CanPlayVideo(adid);
    }

    //fromHud -- 是否是HUD直接触发
    public void PopGift(PopPos popPos, System.Action uicallback, bool fromHud = false)
    {
        // Shows the slot's offer if it can, else draws a new one; uicallback runs only when an
        // offer becomes current. Nothing happens without offers or without a successful login.
        if (GiftBags == null || GiftBags.Count == 0)
        {
            return;
        }
        if (CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess)
        {
            return;
        }

        CloudGiftBag currentGift = GetCurrent(popPos);
        if (currentGift != null)
        {
            // uiPopCount caps how often an automatic trigger may re-show the same offer; HUD taps
            // bypass the cap and do not raise the count. The count goes up before CheckCanPop, so
            // a pop rejected for expiry still uses up one show.
            if (!fromHud)
            {
                if (currentGift.uiPopCount >= currentGift.UIPopCount)
                {
                    return;
                }
                currentGift.uiPopCount++;
            }

            // While the slot holds an expired offer that is still in cooldown, this returns
            // without drawing a new one, so the position stays blocked until Update frees the
            // slot.
            if (!CheckCanPop(popPos))
            {
                return;
            }

            if (GameEnviroment.Instance.EnableGA)
            {
                GA_Wrapper.AddDesignEvent("NewGiftBag:" + popPos + ":ShowGift_Pop_" + currentGift.GaKey + "_" + currentGift.Id);
                AnalyticsEvent.Custom("NewGiftBag:" + popPos + ":ShowGift_Pop_" + currentGift.GaKey + "_" + currentGift.Id);
            }

            // The current position is taken from the offer itself rather than from popPos.
            this.m_currentPopPos = (PopPos)currentGift.PopPosition;
            LoadCacheImg();
            uicallback();
        }
        else
        {
            // When no position is current, LeftCDTime is zero, so the && stops before CurrentGift
            // is dereferenced.
            if (LeftCDTime > TimeSpan.Zero && popPos == (PopPos)(CurrentGift.PopPosition))
            {
                return;
            }
            // Set before the draw so that CurrentGift resolves to this slot; it is reset to None
            // below if nothing qualifies.
            this.m_currentPopPos = popPos;

            List<CloudGiftBag> validCloudGift = new List<CloudGiftBag>();

            // Candidates are offers for this position marked Active that are not banned by the
            // pop-limit flag Update sets, are not yet bought, and pass MatchCondition.
            foreach (CloudGiftBag tmpGift in GiftBags.Where(p => p.PopPosition == popPos.ToInt() && p.Active))
            {
                if (DB.GetInt("BiftBagPopLimit_" + tmpGift.Id) > 0)
                {
                    continue;
                }

                if (LocalUser.Current.HasBuyNewGiftBags[(int)tmpGift.Id] > 0)
                {
                    continue;
                }
                if (MatchCondition(tmpGift))
                    validCloudGift.Add(tmpGift);
            }

            if (validCloudGift.Count > 0)
            {
                // Next's upper bound is exclusive, so with 3 candidates idx is 0, 1 or 2, each
                // with equal odds.
                int idx = m_seed.Next(0, validCloudGift.Count);
                m_currentGiftBags[(int)popPos] = validCloudGift[idx];
                // popCount is saved and compared with PopMaxcount in Update; uiPopCount is raised
                // so this first show counts against UIPopCount.
                m_currentGiftBags[(int)popPos].popCount++;
                m_currentGiftBags[(int)popPos].uiPopCount++;
                m_currentGiftBags[(int)popPos].activeTime = GlobalVars.TimeNow;
                DB.SetInt(KEY_POP_COUNT + popPos.ToInt(), m_currentGiftBags[(int)popPos].popCount);
                DB.SetInt(KEY_GIFT_ID + popPos.ToInt(), m_currentGiftBags[(int)popPos].Id);
                DB.SetLong(KEY_START_TIME + popPos.ToInt(), m_currentGiftBags[(int)popPos].activeTime.Ticks);
                // A fresh offer starts with no video watched and no ad cooldown.
                DB.SetLong(KEY_PLAY_VIDEO_TIME + popPos.ToInt(), DateTime.MinValue.Ticks);
                DB.SetInt(KEY_PLAY_VIDEO_COUNT + popPos.ToInt(), 0);

                if (GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddDesignEvent("NewGiftBag:" + popPos + ":ShowGift_Pop_" + m_currentGiftBags[(int)popPos].GaKey + "_" + m_currentGiftBags[(int)popPos].Id);
                    AnalyticsEvent.Custom("NewGiftBag:" + popPos + ":ShowGift_Pop_" + m_currentGiftBags[(int)popPos].GaKey + "_" + m_currentGiftBags[(int)popPos].Id);
                }

                LoadCacheImg();
                uicallback();

            }
            else
            {
                // No offer fits this position, so the current position is cleared. For a player
                // who has never paid and has more than 40 stages available, an interstitial ad may
                // be shown in its place.
                m_currentPopPos = PopPos.None;

                if (GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddDesignEvent("NewGiftBag:" + popPos + ":UnSetPops");
                    AnalyticsEvent.Custom("NewGiftBag:" + popPos + ":UnSetPops");
                }

                if (LocalUser.Current.GetPayLevel() == PayLevel.NotPay && LocalUser.Current.StageAvailableCount > 40)
                {

                    string AdSource = string.Empty;// 默认为主页视频广告

                    if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
                    {
                        AdSource = "discount";
                    }

                    if (!GlobalVars.Ads.HasBuyRemoveAds && GlobalVars.Ads.ShowInsertAD(true, AdSource))
                    {
                        if (GameEnviroment.Instance.EnableGA)
                        {
                            GA_Wrapper.AddDesignEvent("Ads:GiftBag Replace");
                            AnalyticsEvent.Custom("Ads:GiftBag Replace");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills CurrentGift.img from the HTTP cache only and never downloads, so an image that
    /// StartCacheImg has not yet stored stays null. Each early return leaves img as it is.
    /// </summary>
    private void LoadCacheImg()
    {
        if (CurrentGift == null)
        {
            return;
        }

        if (CurrentGift.img != null)
        {
            return;
        }

        if (string.IsNullOrEmpty(CurrentGift.ImgUrl))
        {
            return;
        }

        var cacheEntity = HTTPCacheService.GetEntity(new System.Uri(CurrentGift.ImgUrl));

        if (cacheEntity == null)
        {
            return;
        }

        var tex = new Texture2D(0, 0, TextureFormat.ARGB32, false);
        var len = 0;

        // GetBodyStream reports the body length in len, which sizes the buffer that is read in one
        // call.
        var fs = (System.IO.FileStream)cacheEntity.GetBodyStream(out len);

        var bodyStream = new byte[len];
        fs.Read(bodyStream, 0, len);
        fs.Close();
        CurrentGift.img = tex;
        // LoadImage decodes the image bytes and resizes the 0x0 texture to the image's size.
        CurrentGift.img.LoadImage(bodyStream);
    }

    /// <summary>
    /// A PayIndex of -1 marks an offer paid for by watching Sale videos; any other value is a store
    /// product index passed to PaymentManager.
    /// </summary>
    public void BuyGiftBag(System.Action callback = null)
    {
        if (CurrentGift == null)
        {
            return;
        }

        // ProcessBuyGiftBag passes the callback on to UINewItem.ShowItems.
        m_buyGiftCallback = callback;
        if (CurrentGift.PayIndex == -1)
        {
            int videoCount = DB.GetInt(KEY_PLAY_VIDEO_COUNT + (int)m_currentPopPos, 0);
            // Every video but the last only records progress and calls back. With Sale 3, counts 0
            // and 1 give 3 and 2, both above 1, so those videos only count. At count 2 the
            // difference is 1, and that video goes to ProcessBuyGiftBag, which raises the count to
            // 3.
            if (CurrentGift.Sale - videoCount > 1)
            {
                GlobalVars.Ads.ShowVideo(() =>
                {
                    // Stores the watch time that AdsCDTime counts from, both in memory and in DB.
                    CurrentGift.watchAdsTime = GlobalVars.TimeNow;
                    DB.SetLong(KEY_PLAY_VIDEO_TIME + (int)m_currentPopPos, GlobalVars.TimeNow.Ticks);
                    DB.SetInt(KEY_PLAY_VIDEO_COUNT + (int)m_currentPopPos, ++videoCount);
                    if (callback != null)
                    {
                        callback();
                    }
                }, adid);
            }
            else
            {
                GlobalVars.Ads.ShowVideo(ProcessBuyGiftBag, adid);
            }
        }
        else
        {
            PaymentManager.GetInstance().CartType = "UIGift";
            PaymentManager.GetInstance().BuyGiftBag(CurrentGift.PayIndex, ProcessBuyGiftBag);
        }
    }

    /// <summary>
    /// Grants the current offer after the last video or a completed payment. It reads CurrentGift
    /// at call time, so m_currentPopPos must still name the bought offer's slot when the payment
    /// callback fires.
    /// </summary>
    public void ProcessBuyGiftBag()
    {
        if (CurrentGift.PayIndex == -1)
        {
            // Counts the final video, in the same way BuyGiftBag counts the earlier ones.
            int videoCount = DB.GetInt(KEY_PLAY_VIDEO_COUNT + (int)m_currentPopPos, 0);
            DB.SetInt(KEY_PLAY_VIDEO_COUNT + (int)m_currentPopPos, ++videoCount);
        }

        // Each reward is granted and also queued in UINewItem for the reward screen shown after
        // the loop; types other than Gold, PetPoint and Item are skipped.
        foreach (GameRewards.RewardValue reward in CurrentGift.Rewards.Items)
        {
            if (reward.Type == GameRewardType.Gold)
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", reward.Value, "Purchase", "NewGiftBag", null);
                }
                PaymentManager.CoinsEvent = "NewGift_GiftPack";
                PaymentManager.GetInstance().AddCoins(reward.Value, true);
                UINewItem.AppendGold(reward.Value);
            }
            if (reward.Type == GameRewardType.PetPoint)
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "PetPoint", reward.Value, "Purchase", "NewGiftBag", null);
                }
                PetManager.Singleton.AddPetPoint(reward.Value);
                UINewItem.AppendPetPoint(reward.Value);
            }
            if (reward.Type == GameRewardType.Item)
            {
                GameUserItemManager.ItemEvent = "NewGift_GiftPack";
                GameUserItemManager.Instance.AddItem(reward.ItemId, reward.Value, reward.TimeLimit);
                if (GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, reward.ItemId.ToString().Replace("_", string.Empty), reward.Value, "Purchase", "NewGiftBag", null);
                }
                UINewItem.AppendItem(reward.ItemId, reward.Value, reward.TimeLimit);
            }
        }

        // Marks the offer as bought for this user. CheckCanPop, HasBuyCurrent and the draw in
        // PopGift all read this count, and it is saved locally and uploaded.
        LocalUser.Current.HasBuyNewGiftBags[(int)CurrentGift.Id]++;
        DB.SetIntArray("HasBuyNewGiftBags", LocalUser.Current.HasBuyNewGiftBags);
        CloudLoginManager.Instance.UploadUserData();
        UINewItem.ShowItems(m_buyGiftCallback);

        if (GlobalVars.UseSFX)
        {
            AudioController.Play("Purchase");
        }

        // Paid offers log a Buy event and video offers a Watch event, both valued at Price.
        if (CurrentGift.PayIndex > -1)
        {
            GA_Wrapper.AddDesignEvent("NewGiftBag:" + m_currentPopPos + ":Buy_" + CurrentGift.GaKey + "_" + CurrentGift.Id, CurrentGift.Price);
            AnalyticsEvent.Custom("NewGiftBag:" + m_currentPopPos + ":Buy_" + CurrentGift.GaKey + "_" + CurrentGift.Id);
        }
        else
        {
            GA_Wrapper.AddDesignEvent("NewGiftBag:" + m_currentPopPos + ":Watch_" + CurrentGift.GaKey + "_" + CurrentGift.Id, CurrentGift.Price);
            AnalyticsEvent.Custom("NewGiftBag:" + m_currentPopPos + ":Watch_" + CurrentGift.GaKey + "_" + CurrentGift.Id);
        }
    }

    /// <summary>
    /// Sets up the ad id and the registration time, then downloads offer config from the
    /// NewGiftBags cloud bucket; the rest happens in the query callback.
    /// </summary>
    public void Init()
    {
        if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
        {
            adid = "giftpackvideo";
        }

        // The first run stores now as the registration time; later runs read it back.
        if (!DB.HasKey("RegDay"))
        {
            DB.SetLong("RegDay", GlobalVars.TimeNow.Ticks);
            m_regTime = GlobalVars.TimeNow;
        }
        else
        {
            m_regTime = new DateTime(DB.GetLong("RegDay"));
        }

        CloudBucket bucket = new CloudBucket("NewGiftBags", BucketScope.Application);
        bucket.Query(null, (list, state) =>
        {
            if (state.ResponseSuccess)
            {
                // An empty bucket disables offers: the list and slots are cleared, every slot's
                // keys are deleted, and no login pop follows.
                if (list.Count == 0)
                {
                    GiftBags = new List<CloudGiftBag>();
                    m_currentGiftBags = new CloudGiftBag[(int)PopPos.Max];
                    for (PopPos i = PopPos.Login; i < PopPos.Max; i++)
                    {
                        DB.DeleteKey(KEY_GIFT_ID + i.ToInt());
                        DB.DeleteKey(KEY_START_TIME + i.ToInt());
                        DB.DeleteKey(KEY_POP_COUNT + i.ToInt());
                        DB.DeleteKey(KEY_PLAY_VIDEO_TIME + i.ToInt());
                        DB.DeleteKey(KEY_PLAY_VIDEO_COUNT + i.ToInt());
                    }
                }
                else
                {
                    // Only the first record is read; its Content field holds the JSON list of
                    // offers.
                    GiftBags = JsonConvert.DeserializeObject<List<CloudGiftBag>>(list[0]["Content"].ToString());
                    foreach (var tmpItem in GiftBags)
                    {
                        tmpItem.Rewards = CapsConfig.TranslateStrToRewards(tmpItem.Content);
                    }
                    StartCacheImg();
                    // Slots are rebuilt so that each holds an object from the new list, found
                    // again by its saved Id.
                    m_currentGiftBags = new CloudGiftBag[(int)PopPos.Max];

                    // On a version upgrade all saved slot state is dropped, so every slot starts
                    // free.
                    if (GlobalVars.VersionUp)
                    {
                        for (PopPos i = PopPos.Login; i < PopPos.Max; i++)
                        {
                            DB.DeleteKey(KEY_GIFT_ID + i.ToInt());
                            DB.DeleteKey(KEY_START_TIME + i.ToInt());
                            DB.DeleteKey(KEY_POP_COUNT + i.ToInt());
                            DB.DeleteKey(KEY_PLAY_VIDEO_TIME + i.ToInt());
                            DB.DeleteKey(KEY_PLAY_VIDEO_COUNT + i.ToInt());
                        }
                    }
                    else
                    {
                        // Same restore as LocalInit: a saved Id with no matching offer has its
                        // slot keys deleted.
                        for (PopPos i = PopPos.Login; i < PopPos.Max; i++)
                        {
                            if (DB.HasKey(KEY_GIFT_ID + i.ToInt()))
                            {
                                m_currentGiftBags[(int)i] = GiftBags.FirstOrDefault(p => p.Id == DB.GetInt(KEY_GIFT_ID + i.ToInt()));
                                if (m_currentGiftBags[(int)i] != null)
                                {
                                    m_currentGiftBags[(int)i].activeTime = new DateTime(DB.GetLong(KEY_START_TIME + i.ToInt(), DateTime.MinValue.Ticks));
                                    m_currentGiftBags[(int)i].popCount = DB.GetInt(KEY_POP_COUNT + i.ToInt());
                                    m_currentGiftBags[(int)i].watchAdsTime = new DateTime(DB.GetLong(KEY_PLAY_VIDEO_TIME + i.ToInt(), DateTime.MinValue.Ticks));
                                }
                                else
                                {
                                    DB.DeleteKey(KEY_GIFT_ID + i.ToInt());
                                    DB.DeleteKey(KEY_START_TIME + i.ToInt());
                                    DB.DeleteKey(KEY_POP_COUNT + i.ToInt());
                                    DB.DeleteKey(KEY_PLAY_VIDEO_TIME + i.ToInt());
                                    DB.DeleteKey(KEY_PLAY_VIDEO_COUNT + i.ToInt());
                                }
                            }
                        }
                    }

                    // Update runs on each restored slot before the login pop, so that an expired
                    // offer restored from storage is cleared first.
                    for (m_currentPopPos = PopPos.Login; m_currentPopPos < PopPos.Max; m_currentPopPos++)
                    {
                        Update();
                    }
                    m_currentPopPos = PopPos.None;
                    // After cleanup, the Login slot is offered through MapPopManager.
                    MapPopManager.PopGiftBag(PopPos.Login);
                }
            }
            else
            {
                // On download failure the offer list is emptied, so PopGift returns at once.
                GiftBags = new List<CloudGiftBag>();
                Debug.Log("下载礼包配置失败");
                if (GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddDesignEvent("NewGiftBag:DownLoadFaile");
                }
            }
        });
    }

    /// <summary>
    /// Prefetches offer images into the HTTP cache so that LoadCacheImg can later read them without
    /// a request.
    /// </summary>
    public void StartCacheImg()
    {
        if (GiftBags.Count == 0)
        {
            return;
        }
        for (int i = 0; i < GiftBags.Count; i++)
        {
            CloudGiftBag giftBag = GiftBags[i];
            if (string.IsNullOrEmpty(giftBag.ImgUrl))
            {
                continue;
            }
            // A dated offer is prefetched only if its date is still ahead and within 14 days: 10
            // days ahead is fetched, while 20 days ahead or already past is skipped.
            if (giftBag.SpecialDate != DateTime.MinValue)
            {
                if (giftBag.SpecialDate <= GlobalVars.TimeNow)
                {
                    continue;
                }
                if ((giftBag.SpecialDate - GlobalVars.TimeNow).TotalDays > 14)
                {
                    continue;
                }
            }
            // The date window is skipped here (true), so only the other conditions decide whether
            // the image is worth fetching.
            if (!MatchCondition(giftBag, true))
            {
                continue;
            }

            // A for loop has one shared i, so the callback needs this copy to set the image of the
            // offer it was started for.
            int tmpIndex = i;
            var cacheEntity = HTTPCacheService.GetEntity(new System.Uri(giftBag.ImgUrl));
            // Offers already in the cache get no request; their img stays null until LoadCacheImg
            // reads the cache.
            if (cacheEntity == null)
            {
                Debug.Log("Try Cache gift pack img!");
                HTTPRequest reqCache = new HTTPRequest(new System.Uri(giftBag.ImgUrl), (req, res) =>
                {
                    if (res.IsSuccess)
                    {
                        Debug.Log("gift pack img cache end!");
                        HTTPCacheService.Store(new System.Uri(giftBag.ImgUrl), HTTPMethods.Get, res);
                        // DataAsTexture2D gives the decoded texture, set directly so that no cache
                        // read is needed later.
                        GiftBags[tmpIndex].img = res.DataAsTexture2D;
                    }
                });
                HTTPManager.SendRequest(reqCache);
            }
        }
    }

    /// <summary>
    /// Checks one offer against player state. Each test runs only while all earlier tests have
    /// passed and only when its field is set, and the first failure decides false. Unset fields (0,
    /// or negative for PayCount and HeartCount) impose nothing.
    /// </summary>
    private bool MatchCondition(CloudGiftBag giftBag, bool expectDate = false)
    {
        bool isLive = true;

        // RegDay is a minimum account age in days: RegDay 3 passes from 72 hours after
        // registration.
        if (giftBag.RegDay > 0)
        {
            TimeSpan span = GlobalVars.TimeNow - m_regTime;
            isLive = span.TotalDays >= giftBag.RegDay;
        }

        if (isLive)
        {
            // Both stage bounds are exclusive: StageFrom 10 with StageTo 20 passes for 11 through
            // 19 stages available, and a bound of 0 leaves that side open.
            if (giftBag.StageFrom > 0 || giftBag.StageTo > 0)
            {
                if (giftBag.StageFrom > 0 && giftBag.StageTo > 0)
                {
                    isLive = (LocalUser.Current.StageAvailableCount > giftBag.StageFrom) && (LocalUser.Current.StageAvailableCount < giftBag.StageTo);
                }
                else if (giftBag.StageFrom > 0)
                {
                    isLive = LocalUser.Current.StageAvailableCount > giftBag.StageFrom;
                }
                else if (giftBag.StageTo > 0)
                {
                    isLive = LocalUser.Current.StageAvailableCount < giftBag.StageTo;
                }
            }
        } 
        
        if (isLive)
        {
            // Same exclusive bounds, applied to the coin balance.
            if (giftBag.GoldFrom > 0 || giftBag.GoldTo > 0)
            {
                if (giftBag.GoldFrom > 0 && giftBag.GoldTo > 0)
                {
                    isLive = (LocalUser.Current.Coins > giftBag.GoldFrom) && (LocalUser.Current.Coins < giftBag.GoldTo);
                }
                else if (giftBag.GoldFrom > 0)
                {
                    isLive = LocalUser.Current.Coins > giftBag.GoldFrom;
                }
                else if (giftBag.GoldTo > 0)
                {
                    isLive = LocalUser.Current.Coins < giftBag.GoldTo;
                }
            }
        }

        if (isLive)
        {
            // Same exclusive bounds, applied to the total purchase amount.
            if (giftBag.PayFrom > 0 || giftBag.PayTo > 0)
            {
                if (giftBag.PayFrom > 0 && giftBag.PayTo > 0)
                {
                    isLive = (PaymentManager.PurchaseInTotal > giftBag.PayFrom) && (PaymentManager.PurchaseInTotal < giftBag.PayTo);
                }
                else if (giftBag.PayFrom > 0)
                {
                    isLive = PaymentManager.PurchaseInTotal > giftBag.PayFrom;
                }
                else if (giftBag.PayTo > 0)
                {
                    isLive = PaymentManager.PurchaseInTotal < giftBag.PayTo;
                }
            }
        }

        // PayCount 0 admits only players who never paid; a positive value needs strictly more
        // purchases, so PayCount 2 needs at least 3.
        if (isLive && giftBag.PayCount > -1)
        {
            if (giftBag.PayCount == 0)
            {
                isLive = PaymentManager.PurchaseInTotal == 0;
            }
            else
            {
                isLive = PaymentManager.PurchaseCount > giftBag.PayCount;
            }
        }

        if (isLive && giftBag.NoPayDay > 0)
        {
            // Days since the last purchase must exceed NoPayDay.
            TimeSpan span = GlobalVars.TimeNow - PaymentManager.PurchaseTime;
            isLive = span.TotalDays > giftBag.NoPayDay;
        }

        if (isLive && giftBag.NoPaySpace > 0)
        {
            // Stages gained since the last purchase must exceed NoPaySpace.
            isLive = (LocalUser.Current.StageAvailableCount - PaymentManager.PurchaseStage) > giftBag.NoPaySpace;
        }

        if (isLive && giftBag.FailCount > 0)
        {
            isLive = DB.GetInt("ContinuousFailCount") >= giftBag.FailCount;
        }

        // HeartCount 0 is a real limit here, since the test is off only for negative values.
        // Hearts plus stored add-heart items must not exceed it.
        if (isLive && giftBag.HeartCount >= 0)
        {
            isLive = (HeartManager.HeartCount + GameUserItemManager.Instance.GetItemCountByItemType(PurchasedItem.Item_AddOneHeart, GameUserItemManager.UserItemType.Normal)) <= giftBag.HeartCount;
        }

        if (isLive && giftBag.StopDay > 0)
        {
            // Days since the stored PassStageTime ticks, measured against UTC now, must exceed
            // StopDay.
            DateTime lastgametime = new DateTime(DB.GetLong("PassStageTime"));
            TimeSpan span = GlobalVars.TimeUtcNow - lastgametime;
            isLive = span.TotalDays > giftBag.StopDay;
        }

        if (isLive && giftBag.Week > 0)
        {
            // Week counts from 1 for Sunday, since DayOfWeek has Sunday as 0; Week 7 matches
            // Saturday.
            isLive = GlobalVars.TimeNow.DayOfWeek.ToInt() == (giftBag.Week - 1);
        }

        if (isLive && giftBag.LoginCount > 0)
        {
            isLive = LocalUser.Current.LoginCountToday >= giftBag.LoginCount;
        }

        // The special-date window applies only to dates after year 2000 and compares calendar
        // days: Duration 48 passes on the date and the day after, while Duration 12 passes only on
        // the date itself.
        if (isLive && !expectDate && giftBag.SpecialDate != DateTime.MinValue)
        {
            if (giftBag.SpecialDate.Year > 2000)
            {
                isLive = (GlobalVars.TimeNow.Date >= giftBag.SpecialDate.Date) && (GlobalVars.TimeNow.Date < giftBag.SpecialDate.Date.AddHours(giftBag.Duration));
            }

        }

        return isLive;
    }

    /// <summary>
    /// Works on the slot named by m_currentPopPos, which is why Init steps that field through every
    /// slot when calling it.
    /// </summary>
    public void Update()
    {
        // LeftActiveTime is zero when CurrentGift is null, so the null test is what excludes empty
        // slots.
        if (LeftActiveTime <= TimeSpan.Zero && CurrentGift != null)
        {
            // An offer that was shown PopMaxcount times without being bought is banned
            // permanently, and its slot is freed with its saved keys.
            bool banned = CurrentGift.popCount == CurrentGift.PopMaxcount && !HasBuyCurrent;
            if (banned)
            {
                DB.SetInt("BiftBagPopLimit_" + CurrentGift.Id, 1);//当前一次性推送达到最高次数（不会再弹起
                if (GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddDesignEvent("NewGiftBag:" + m_currentPopPos + ":PopLimitNotBuy_" + CurrentGift.GaKey + "_" + CurrentGift.Id);
                }
            }
            // An offer that is not banned keeps its slot through the cooldown, which blocks new
            // draws for that position; once LeftCDTime is over, the slot and its keys are cleared.
            if (banned || LeftCDTime <= TimeSpan.Zero)
            {
                DB.DeleteKey(KEY_GIFT_ID + m_currentPopPos.ToInt());
                DB.DeleteKey(KEY_START_TIME + m_currentPopPos.ToInt());
                DB.DeleteKey(KEY_POP_COUNT + m_currentPopPos.ToInt());
                DB.DeleteKey(KEY_PLAY_VIDEO_TIME + m_currentPopPos.ToInt());
                DB.DeleteKey(KEY_PLAY_VIDEO_COUNT + m_currentPopPos.ToInt());
                m_currentGiftBags[(int)m_currentPopPos] = null;
            }
        }
    }
}
