using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TelviDor;

/// <summary>
/// The game's ad layer over the ad network: rewarded videos and gift ads (shown in UIMockADS with
/// the ad's name), interstitials, native ads and the remove-ads purchase. Each placement's settings
/// are rows "placement key value" of the table "AdData" ("default" stands for the empty placement):
/// "download" marks a download-and-watch video, and the callers read more keys (for example "number").
/// </summary>
public class AdsManager
{
    Dictionary<string, string> m_adData;
    float m_lastInsertTime = float.MinValue;
    bool m_resumeAdOff;

    public AdsManager()
    {
        m_adData = new ConfigOperator().ReadTextTable(ResourceManager.Singleton.LoadTextFile("AdData"), new[] { "\t", " " })
            .ToDictionary(r => r[0] + "/" + r[1], r => r[2]);
    }

    /// <summary>Whether the player bought the removal of ads (DB "HasBuyRemoveAds").</summary>
    public bool HasBuyRemoveAds
    {
        get { return DB.GetInt("HasBuyRemoveAds") == 1; }
        set { DB.SetInt("HasBuyRemoveAds", value ? 1 : 0); }
    }

    /// <summary>Whether a rewarded video of the placement is ready; the callers keep their own cool-downs.</summary>
    public bool CanPlayVideo(string placementId)
    {
        return AdPlatform.Current.IsReady(AdType.Rewarded, Name(placementId));
    }

    public bool IsGiftAdAvailable(string placementId)
    {
        return CanPlayVideo(placementId);
    }

    /// <summary>Whether the placement is a download-and-watch video.</summary>
    public bool IsDownloadAndWatch(string placementId)
    {
        return GetAdData(placementId, 0, "download") > 0;
    }

    /// <summary>A value of the placement's remote settings, or defaultValue.</summary>
    public T GetAdData<T>(string placementId, T defaultValue, string key)
    {
        string value;
        return m_adData.TryGetValue(Name(placementId) + "/" + key, out value)
            ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
    }

    /// <summary>Shows a rewarded video; onRewarded runs only when it was watched to the end.</summary>
    public void ShowVideo(Action onRewarded, string placementId)
    {
        ShowRewarded(onRewarded, placementId);
    }

    /// <summary>Shows a gift ad; onRewarded runs only when it was watched to the end.</summary>
    public void ShowGiftAd(Action onRewarded, string placementId)
    {
        ShowRewarded(onRewarded, placementId);
    }

    /// <summary>
    /// Shows an interstitial when one is ready and, unless forced, GlobalVars.ShowFullScreenADInterval
    /// seconds have passed since the last; false when none was shown.
    /// </summary>
    public bool ShowInsertAD(bool force, string placementId)
    {
        float now = Timer.GetSysTimeSinceStartUp();
        if ((!force && now - m_lastInsertTime < GlobalVars.ShowFullScreenADInterval) || !AdPlatform.Current.IsReady(AdType.Interstitial, Name(placementId)))
        {
            return false;
        }
        m_lastInsertTime = now;
        AdPlatform.Current.Show(AdType.Interstitial, Name(placementId), null);
        return true;
    }

    public void ShowNativeAD()
    {
        AdPlatform.Current.Show(AdType.Native, "native", null);
    }

    public void HideNativeAD()
    {
        AdPlatform.Current.Hide(AdType.Native);
    }

    /// <summary>Turns off the ad shown when the game comes back to the front.</summary>
    public void SetResumeAdOff(bool off = true)
    {
        m_resumeAdOff = off;
    }

    void ShowRewarded(Action onRewarded, string placementId)
    {
        string name = Name(placementId);
        UIWindowManager.Singleton.GetUIWindow<UIMockADS>().MockADS(name);
        AdPlatform.Current.Show(AdType.Rewarded, name, result =>
        {
            if (result == AdResult.Finished)
            {
                onRewarded();
            }
        });
    }

    static string Name(string placementId)
    {
        return string.IsNullOrEmpty(placementId) ? "default" : placementId;
    }
}
