/// <summary>
/// The rate-us pop-up: asks whether the player enjoys the game; yes leads to the rate prompt of MapUI.PopRate.
/// </summary>
public class UIComment : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        GetChildComponent<UILabel>("ContentTxt").text = Localization.Get("CommentAsk");
        AddChildComponentMouseClick("OKBtn", () =>
        {
            LoginState.Instance.ClosePopUpWindow();
            DB.SetInt("NeedPopRate", 1);
            MapUI.Instance.PopRate();
        });
        AddChildComponentMouseClick("CancelBtn", () => LoginState.Instance.ClosePopUpWindow());
    }
}
