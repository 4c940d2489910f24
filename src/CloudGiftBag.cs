using System;
using UnityEngine;

/// <summary>
/// A gift-bag offer from the cloud's "NewGiftBags" list: who it is for, when, its price and rewards; the run-time fields keep its slot state.
/// </summary>
public class CloudGiftBag
{
    public int Id;
    public int PopPosition;
    public bool Active;
    /// <summary>The store's pay index; -1 for an offer unlocked by videos.</summary>
    public int PayIndex;
    /// <summary>Videos needed to unlock a video offer.</summary>
    public int Sale;
    /// <summary>The price in dollars; for a video offer, the minutes between two videos.</summary>
    public float Price;
    /// <summary>Hours the offer is live.</summary>
    public int Duration;
    /// <summary>Hours of cool-down after it.</summary>
    public int CD;
    public int UIPopCount;
    public int PopMaxcount;
    public string GaKey;
    /// <summary>The reward string.</summary>
    public string Content;
    public string ImgUrl;
    public DateTime SpecialDate;
    public int RegDay;
    public int StageFrom;
    public int StageTo;
    public int GoldFrom;
    public int GoldTo;
    public float PayFrom;
    public float PayTo;
    public int PayCount;
    public int NoPayDay;
    public int NoPaySpace;
    public int FailCount;
    public int HeartCount;
    public int StopDay;
    /// <summary>Day of the week, 1 for Sunday.</summary>
    public int Week;
    public int LoginCount;

    public GameRewards Rewards;
    public Texture2D img;
    public DateTime activeTime;
    public DateTime watchAdsTime;
    public int popCount;
    public int uiPopCount;
}
