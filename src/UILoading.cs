using System;

/// <summary>
/// The loading screen shown while the game changes screens.
/// </summary>
public class UILoading : UIWindow
{
    static float s_minEndTime;
    static Action s_onHidden;

    /// <summary>Shows the screen and runs onShown; it stays at least minTime seconds, and onHidden runs when it goes.</summary>
    public static void ShowLoading(Action onShown, float minTime, Action onHidden)
    {
        GlobalVars.IsLoading = true;
        s_minEndTime = Timer.GetSysTimeSinceStartUp() + minTime;
        s_onHidden = onHidden;
        UIWindowManager.Singleton.GetUIWindow<UILoading>().ShowWindow();
        if (onShown != null)
        {
            onShown();
        }
    }

    /// <summary>Hides the screen once its minimum time is over, then runs onHidden.</summary>
    public static void HideLoading(Action onHidden)
    {
        Timer.AddDelayFunc(Math.Max(0f, s_minEndTime - Timer.GetSysTimeSinceStartUp()), () =>
        {
            UIWindowManager.Singleton.GetUIWindow<UILoading>().HideWindow();
            GlobalVars.IsLoading = false;
            Action shownHidden = s_onHidden;
            s_onHidden = null;
            if (shownHidden != null)
            {
                shownHidden();
            }
            if (onHidden != null)
            {
                onHidden();
            }
        });
    }
}
