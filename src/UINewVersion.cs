using System;
using UnityEngine;

/// <summary>
/// The pop-up that asks the player to update the game. A forced update (DB "ForceUpdate") cannot be put off.
/// </summary>
public class UINewVersion : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", () =>
        {
            Application.OpenURL(GameEnviroment.Instance.RateUrl);
            if (DB.GetInt("ForceUpdate") == 0)
            {
                LoginState.Instance.ClosePopUpWindow();
            }
        });
        AddChildComponentMouseClick("CloseBtn", () => LoginState.Instance.ClosePopUpWindow());
    }

    public override void OnShow()
    {
        base.OnShow();
        GetChildComponent<Transform>("CloseBtn").gameObject.SetActive(DB.GetInt("ForceUpdate") == 0);
    }

    /// <summary>Shows both versions; the prompt counts as shown today, which MapPopManager.PopNewVersion reads.</summary>
    public void SetNewVersion(int newVersion, int curVersion)
    {
        GetChildComponent<UILabel>("NewVersionTxt").text = newVersion.ToString();
        GetChildComponent<UILabel>("CurVersionTxt").text = curVersion.ToString();
        DB.SetInt("LastShowNewVersionDay", DateTime.Today.DayOfYear);
    }
}
