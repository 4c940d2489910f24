using UnityEngine;

/// <summary>
/// The settings window: the game's version, and on the map the developer panel's button while
/// GameEnviroment.OpenDevModeOnMobile is on.
/// </summary>
public class UISetting : UIWindow
{
    /// <summary>The developer panel's text fields, which its buttons read.</summary>
    static readonly string[] DevelopInputs = { "StageTxt1", "StarNum", "StageTxt", "GoldTxt", "PetPointTxt", "HardScoreTxt", "AdSpaceTxt", "MissionTxt", "ChallengeDay" };

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
        AddChildComponentMouseClick("DevelopBtn", () =>
        {
            UIDevelopControl panel = UIWindowManager.Singleton.GetUIWindow<UIDevelopControl>();
            foreach (string input in DevelopInputs)
            {
                panel.GetChildComponent<UIInput>(input);
            }
            LoginState.Instance.PopUpWindow(panel);
        });
    }

    public override void OnShow()
    {
        base.OnShow();
        GetChildComponent<UILabel>("VersionTxt").text = GameEnviroment.Instance.VersionString;
        GetChildComponent<Transform>("DevelopBtn").gameObject.SetActive(GameEnviroment.Instance.OpenDevModeOnMobile && GlobalVars.CurAppFlow == TAppFlow.Map);
    }
}
