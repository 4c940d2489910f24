using System;

/// <summary>
/// The login pop-up that announces the current festival and its time left; its button opens the festival map.
/// </summary>
public class UIFestivalPush : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("GoBtn", OnGo);
        AddChildComponentMouseClick("CloseBtn", () => LoginState.Instance.ClosePopUpWindow());
    }

    public override void OnShow()
    {
        base.OnShow();
        GetChildComponent<UILabel>("TimeTxt").text = TimeLeftText(FestivalManager.Instance.GetActivityTime());
    }

    /// <summary>The festival's time left as the HUD shows it: whole days above three, else a clock.</summary>
    public static string TimeLeftText(TimeSpan left)
    {
        return left.TotalDays > 3 ? (int)left.TotalDays + "Days" : StringHelper.GetTimeCountDownString(left);
    }

    private void OnGo()
    {
        LoginState.Instance.ClosePopUpWindow();
        FestivalManager.Instance.ShowFestivalMap();
    }
}
