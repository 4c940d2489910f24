using System;
using UnityEngine;

/// <summary>
/// The game's shared run-time values: clocks, the current flow and stage, switches and services.
/// </summary>
public static class GlobalVars
{
    /// <summary>The ad layer.</summary>
    public static AdsManager Ads;

    /// <summary>The object of the UI camera, the one that draws the windows.</summary>
    public static GameObject cameraUI
    {
        get { return UIWindowManager.Singleton.GetCamera(UIWindow.WindowCamera.UICamera).gameObject; }
    }

    public static TAppFlow CurAppFlow;
    public static int CurStageNum;
    public static StageData CurStageData;

    public static bool UseMusic;
    public static bool UseSFX;
    public static bool IsLoading;
    public static bool LockBackButton;
    /// <summary>1 when the new area's text is due; see TipOrTargetState.</summary>
    public static int NeedPlayArearTip;
    /// <summary>1 once the player answered the rate-us prompt.</summary>
    public static int HasComment;
    public static bool HasNewVersion;
    /// <summary>Whether this start is the first after an update.</summary>
    public static bool VersionUp;
    /// <summary>Days on which the player has played.</summary>
    public static int PlayDays;
    public static int ShowFullScreenADInterval;

    /// <summary>The stage generation of the A/B test (a StageCreateType).</summary>
    public static int ABTest;
    public static EditStageLoadMode StageMode;
    public static bool UseFTUE;
    public static bool AutoJumpStage;

    /// <summary>The server's clock: local time plus the saved offset DB "ServerTimeToLocalInterval" (seconds).</summary>
    public static DateTime ServerTime
    {
        get { return TimeNow.AddSeconds(DB.GetInt("ServerTimeToLocalInterval")); }
    }

    public static DateTime TimeNow
    {
        get { return DateTime.Now; }
    }

    public static DateTime TimeUtcNow
    {
        get { return DateTime.UtcNow; }
    }

    /// <summary>Leaves the level or screen for the map: a new map state unless the map state runs.</summary>
    public static void GotoMap()
    {
        CurAppFlow = TAppFlow.Map;
        if (!(BaseApplication.BaseSingleton.mCurGameState is LoginState))
        {
            BaseApplication.BaseSingleton.ChangeState(new LoginState());
        }
    }

    /// <summary>Reports a step of the starter guide to analytics, once per player (DB "StarterStep" and the step).</summary>
    public static void InvokeStarterStep(StarterStep step)
    {
        if (DB.GetInt("StarterStep" + step) == 0)
        {
            DB.SetInt("StarterStep" + step, 1);
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Starter:" + step);
            }
        }
    }
}
