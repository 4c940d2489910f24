using System;
using UnityEngine;

/// <summary>
/// The wait shown while the game logs in to the cloud.
/// </summary>
public class UIConnectWaitting : UIWindow
{
    /// <summary>Seconds after which the wait gives up.</summary>
    const float TimeOut = 15f;

    Action m_onConnected;
    float m_endTime;

    /// <summary>Shows the wait until the login is done or off line, then runs onConnected; it gives up after TimeOut.</summary>
    public void ShowConnecting(Action onConnected)
    {
        m_onConnected = onConnected;
        m_endTime = Timer.GetSysTimeSinceStartUp() + TimeOut;
        GetChildComponent<UILabel>("ConnectingTxt").text = Localization.Get("UIConnecting");
        ShowWindow();
    }

    public override void OnUpdate()
    {
        KiiLoginState state = CloudLoginManager.Instance.CurrLoginState;
        bool connected = state == KiiLoginState.LoginSuccess || state == KiiLoginState.OffLine;
        if (connected || Timer.GetSysTimeSinceStartUp() > m_endTime)
        {
            HideWindow();
            if (connected)
            {
                m_onConnected();
            }
        }
    }
}
