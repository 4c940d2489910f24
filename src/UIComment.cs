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
            DB.SetInt("NeedPopRate", 1);
            if (!MapUI.Instance.PopRate())
            {
                LoginState.Instance.ClosePopUpWindow();
            }
        });
        AddChildComponentMouseClick("CancelBtn", () => LoginState.Instance.ClosePopUpWindow());
    }
}
