using System;

/// <summary>
/// The game's ad layer over the ad network: rewarded videos, gift ads, interstitials, native ads and the remove-ads purchase.
/// </summary>
public class AdsManager
{
    /// <summary>Whether the player bought the removal of ads.</summary>
    public bool HasBuyRemoveAds { get; set; }

    public bool CanPlayVideo(string placementId)
    {
        throw new System.NotImplementedException();
    }

    public bool IsGiftAdAvailable(string placementId)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Whether the placement is a download-and-watch video.</summary>
    public bool IsDownloadAndWatch(string placementId)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>A value of the placement's remote settings, or defaultValue.</summary>
    public T GetAdData<T>(string placementId, T defaultValue, string key)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Shows a rewarded video; onRewarded runs only when it was watched to the end.</summary>
    public void ShowVideo(Action onRewarded, string placementId)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Shows a gift ad; onRewarded runs only when it was watched to the end.</summary>
    public void ShowGiftAd(Action onRewarded, string placementId)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Shows an interstitial; false when none was shown.</summary>
    public bool ShowInsertAD(bool force, string placementId)
    {
        throw new System.NotImplementedException();
    }

    public void ShowNativeAD()
    {
        throw new System.NotImplementedException();
    }

    public void HideNativeAD()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Turns off the ad shown when the game comes back to the front.</summary>
    public void SetResumeAdOff(bool off = true)
    {
        throw new System.NotImplementedException();
    }
}
