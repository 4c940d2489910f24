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
        GetChildComponent<UILabel>("TimeTxt").text = StringHelper.GetTimeCountDownString(FestivalManager.Instance.GetActivityTime());
    }

    private void OnGo()
    {
        LoginState.Instance.ClosePopUpWindow();
        FestivalManager.Instance.ShowFestivalMap();
    }
}
