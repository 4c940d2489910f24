// Stand-in for the TelviDor ad network SDK: every ad asked for is at once reported shown and finished.
using System;
using UnityEngine;

namespace TelviDor
{
    public enum AdType
    {
        Rewarded,
        Interstitial,
        Native,
    }

    public enum AdResult
    {
        Finished,
        Skipped,
        Failed,
    }

    public class AdPlatform
    {
        public static AdPlatform Current = new AdPlatform();

        public bool IsReady(AdType type, string placement)
        {
            return true;
        }

        public void Show(AdType type, string placement, Action<AdResult> onDone)
        {
            Debug.Log("[Ads] " + type + " " + placement + " shown");
            if (onDone != null)
            {
                onDone(AdResult.Finished);
            }
        }

        public void Hide(AdType type)
        {
            Debug.Log("[Ads] " + type + " hidden");
        }
    }
}
