using System;

/// <summary>
/// The message and confirm pop-up.
/// </summary>
public class UIMessageBox : UIWindow
{
    public static void Show(string msg, bool okOnly = true, Action onOk = null, string titleKey = null)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>A yes/no question: onNo runs on the first button, onYes on the second.</summary>
    public static void ShowConfirm(string msg, bool okOnly, Action onNo, Action onYes, string noText = null, string yesText = null)
    {
        throw new System.NotImplementedException();
    }
}
