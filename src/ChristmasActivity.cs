/*
 * Loads the Christmas festival's settings into itself through FestivalManager, then reports
 * whether the festival is running and opens its map window.
 */
using System;

/// <summary>
/// The Christmas festival event.
/// </summary>
public class ChristmasActivity : FestivalActivity
{
    public ChristmasActivity()
    {
        FestivalManager.Instance.LoadActivityConfig("ChristmasActivity", this);
        Init();
    }

    public override void RefreshActive()
    {
        // Active needs the Christmas switch on, time left on the countdown and at least openLevel
        // stages available.
        IsActive = GameEnviroment.Instance.OpenChristmas && GetActivityCountDown() > TimeSpan.Zero
            && LocalUser.Current.StageAvailableCount >= openLevel;
        if (IsActive)
        {
            FestivalManager.Instance.SetCurrentActivity(FestivalType.Christmas);
        }
    }

    public override void ShowFestivalMap()
    {
        UIWindowManager.Singleton.GetUIWindow<UIChristmasMap>().ShowWindow();
    }
}
