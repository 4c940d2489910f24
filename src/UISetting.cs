using UnityEngine;

/// <summary>
/// The settings window: the game's version, and on the map the developer panel's button while
/// GameEnviroment.OpenDevModeOnMobile is on.
/// </summary>
public class UISetting : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
        AddChildComponentMouseClick("DevelopBtn", () => LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIDevelopControl>()));
    }

    public override void OnShow()
    {
        base.OnShow();
        GetChildComponent<UILabel>("VersionTxt").text = GameEnviroment.Instance.VersionString;
        GetChildComponent<Transform>("DevelopBtn").gameObject.SetActive(GameEnviroment.Instance.OpenDevModeOnMobile && GlobalVars.CurAppFlow == TAppFlow.Map);
    }
}
