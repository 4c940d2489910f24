/// <summary>
/// The pop-up that announces a newly unlocked riddle stage.
/// </summary>
public class UIUnlockRiddle : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        GetChildComponent<UILabel>("ContentTxt").text = Localization.Get("UnlockRiddle");
        AddChildComponentMouseClick("OKBtn", () => LoginState.Instance.ClosePopUpWindow());
    }
}
