using UnityEngine;

/// <summary>
/// The pop-up that asks whether to quit the game.
/// </summary>
public class UIQuitConfirm : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        GetChildComponent<UILabel>("ContentTxt").text = Localization.Get("QuitConfirm");
        AddChildComponentMouseClick("OKBtn", () =>
        {
            DB.Save();
            Application.Quit();
        });
        AddChildComponentMouseClick("CancelBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }
}
