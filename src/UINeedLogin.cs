/*
 * Popup window whose Cancel button closes it through the current game state's ClosePopUpWindow;
 * the SocialLoginBtn button is looked up once and kept in m_socialLoginBtn.
 */
using UnityEngine;

public class UINeedLogin : UIWindow
{
    UIButton m_socialLoginBtn;

    public UINeedLogin()
        : base()
    {

    }

    public override void OnCreate()
    {

        base.OnCreate();

        AddChildComponentMouseClick("CancelBtn", delegate () {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);
        });

        m_socialLoginBtn = GetChildComponent<UIButton>("SocialLoginBtn");

    }

    public override void OnShow()
    {

        base.OnShow();

    }
    
}
