/// <summary>
/// The help page.
/// </summary>
public class UIHowToPlay : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        GetChildComponent<UILabel>("ContentTxt").text = Localization.Get("HowToPlay");
        // Closes through whichever game state is current, not through LoginState, so any state
        // that pops up this page can close it.
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }
}
