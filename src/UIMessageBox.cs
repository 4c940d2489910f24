using System;
using UnityEngine;

/// <summary>
/// The message and confirm pop-up, over the current state's pop-ups. A message closes by "OkBtn"
/// (then onOk runs); a question's "NoBtn" and "YesBtn" run their callbacks, which close it. Unless
/// okOnly, "CloseBtn" closes either without an answer.
/// </summary>
public class UIMessageBox : UIWindow
{
    Action m_onOk;
    Action m_onNo;
    Action m_onYes;

    public override void OnCreate()
    {
        AddChildComponentMouseClick("OkBtn", () => Close(m_onOk));
        AddChildComponentMouseClick("CloseBtn", () => Close(null));
        AddChildComponentMouseClick("NoBtn", () => Answer(m_onNo));
        AddChildComponentMouseClick("YesBtn", () => Answer(m_onYes));
    }

    public static void Show(string msg, bool okOnly = true, Action onOk = null, string titleKey = null)
    {
        Open(msg, okOnly, titleKey, true).m_onOk = onOk;
    }

    /// <summary>A yes/no question: onNo runs on the first button, onYes on the second.</summary>
    public static void ShowConfirm(string msg, bool okOnly, Action onNo, Action onYes, string noText = null, string yesText = null)
    {
        UIMessageBox box = Open(msg, okOnly, null, false);
        box.m_onNo = onNo;
        box.m_onYes = onYes;
        box.GetChildComponent<UILabel>("NoTxt").text = noText ?? Localization.Get("UIBtnNo");
        box.GetChildComponent<UILabel>("YesTxt").text = yesText ?? Localization.Get("UIBtnOK");
    }

    static UIMessageBox Open(string msg, bool okOnly, string titleKey, bool message)
    {
        UIMessageBox box = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
        box.GetChildComponent<UILabel>("TitleTxt").text = Localization.Get(titleKey ?? "UIMessageTitle");
        box.GetChildComponent<UILabel>("MsgTxt").text = msg;
        box.GetChildComponent<Transform>("OkBtn").gameObject.SetActive(message);
        box.GetChildComponent<Transform>("NoBtn").gameObject.SetActive(!message);
        box.GetChildComponent<Transform>("YesBtn").gameObject.SetActive(!message);
        box.GetChildComponent<Transform>("CloseBtn").gameObject.SetActive(!okOnly);
        BaseApplication.BaseSingleton.mCurGameState.PopUpSubWindow(box);
        return box;
    }

    void Close(Action then)
    {
        HideWindow(true);
        if (then != null)
        {
            then();
        }
    }

    void Answer(Action answer)
    {
        if (answer == null)
        {
            Close(null);
        }
        else
        {
            answer();
        }
    }
}
