/// <summary>
/// The notice that challenges are open: OKBtn opens the challenge list, CloseBtn goes back to BackWindow.
/// </summary>
public class UIChallengeNotice : UIWindow
{
    /// <summary>The window shown again when the notice closes.</summary>
    public UIWindow BackWindow { get; set; }

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", () =>
        {
            Close();
            LoginState.Instance.PopChallengeListUI();
        });
        AddChildComponentMouseClick("CloseBtn", () =>
        {
            UIWindow back = Close();
            if (back != null)
            {
                LoginState.Instance.PopUpWindow(back);
            }
        });
    }

    UIWindow Close()
    {
        UIWindow back = BackWindow;
        BackWindow = null;
        LoginState.Instance.ClosePopUpWindow();
        return back;
    }
}
