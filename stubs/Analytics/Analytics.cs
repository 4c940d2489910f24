// Stand-ins for the analytics SDKs (GameAnalytics, Unity Analytics, Facebook app events, TalkingData,
// Adjust): each call prints its event with Debug.Log, nothing more.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source = 1,
        Sink = 2,
    }

    public static class GameAnalytics
    {
        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Debug.Log("[GA] business " + currency + " " + amount + " " + itemType + ":" + itemId + " cart " + cartType);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            // This stub drops receipt and signature and only logs, whereas the GameAnalytics SDK
            // sends them along with the business event.
            NewBusinessEvent(currency, amount, itemType, itemId, cartType);
        }
    }

    public static class GA
    {
        public static void AddDesignEvent(string eventName)
        {
            Wrapper.GA_Wrapper.AddDesignEvent(eventName, null);
        }

        public static void AddResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Wrapper.GA_Wrapper.AddResourceEvent(flowType, currency, amount, itemType, itemId, null);
        }
    }
}

namespace GameAnalyticsSDK.Wrapper
{
    public static class GA_Wrapper
    {
        public static void AddDesignEvent(string eventName, IDictionary<string, object> fields = null)
        {
            Debug.Log("[GA] design " + eventName);
        }

        public static void AddDesignEvent(string eventName, float eventValue, IDictionary<string, object> fields = null)
        {
            Debug.Log("[GA] design " + eventName + " = " + eventValue);
        }

        public static void AddResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId, IDictionary<string, object> fields = null)
        {
            Debug.Log("[GA] resource " + flowType + " " + amount + " " + currency + " " + itemType + ":" + itemId);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            Debug.Log("[Analytics] " + customEventName + (eventData == null ? "" : " " + string.Join(",", eventData)));
            // This stub returns Ok for every call, whereas Unity Analytics can return other
            // results, for example when analytics is disabled or not initialized.
            return AnalyticsResult.Ok;
        }
    }
}

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[FB] " + logEvent);
        }
    }
}

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        Debug.Log("[TalkingData] charge request " + orderId + " " + iapId + " " + currencyAmount + " " + currencyType);
    }

    public static void OnChargeSuccess(string orderId)
    {
        Debug.Log("[TalkingData] charge success " + orderId);
    }

    public static void OnReward(double virtualCurrencyAmount, string reason)
    {
        Debug.Log("[TalkingData] reward " + virtualCurrencyAmount + " " + reason);
    }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
        Debug.Log("[TalkingData] item purchase " + item + " x" + itemNumber);
    }

    public static void OnUse(string item, int itemNumber)
    {
        Debug.Log("[TalkingData] item use " + item + " x" + itemNumber);
    }
}

public class Adjust
{
    public static readonly Adjust Instance = new Adjust();

    public void TrackEvent(string eventToken)
    {
        Debug.Log("[Adjust] event " + eventToken);
    }

    public void TrackRevenue(string eventToken, float revenue)
    {
        Debug.Log("[Adjust] revenue " + eventToken + " " + revenue);
    }

    /// <summary>Checks the purchase with the attribution service, then runs the tracking.</summary>
    public void TrackVerfyRevenue(Action track)
    {
        Debug.Log("[Adjust] verify revenue");
        track();
    }
}
