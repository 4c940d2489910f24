/*
 * Confirms giving up a level. The caller sets the three button actions with SetButtonEvent and
 * picks one message form (festival, collection or normal) before or while it shows. Showing clears
 * UIGameEnd.m_confirmCanceled and the close button sets it, so the caller can tell a cancel from a
 * give-up.
 */
using System;

/// <summary>
/// The "are you sure?" pop-up shown before giving up a level: what would be lost, and the continue
/// offers again. Its close button cancels the give-up (UIGameEnd.m_confirmCanceled).
/// </summary>
public class UIGameEndConfirm : UIWindow
{
    Action m_giveUp;
    Action m_playWithGold;
    Action m_playWithVideo;
    UIButton m_videoBtn;
    UILabel m_message;
    UISprite m_icon;

    public override void OnCreate()
    {
        base.OnCreate();
        m_videoBtn = GetChildComponent<UIButton>("PlayOnWithRewardedVideo");
        m_message = GetChildComponent<UILabel>("Message");
        m_icon = GetChildComponent<UISprite>("Icon");
        AddChildComponentMouseClick("GiveUpBtn", () =>
        {
            // The pop-up is closed first, so the give-up action runs with this window already off
            // the stack.
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
            m_giveUp();
        });
        AddChildComponentMouseClick("PlayOnWithPayBtn", () => m_playWithGold());
        AddChildComponentMouseClick("PlayOnWithRewardedVideo", () => m_playWithVideo());
        AddChildComponentMouseClick("CloseBtn", () =>
        {
            UIGameEnd.m_confirmCanceled = true;
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
        });
    }

    public override void OnShow()
    {
        base.OnShow();
        UIGameEnd.m_confirmCanceled = false;
    }

    /// <summary>The video button works when the ad is there and the cool-down since the last watch is over.</summary>
    public void SetVideoState(float lastWatchTime, int cdMinutes, string videoId)
    {
        // A lastWatchTime of 0 means no watch yet, so there is no cool-down. Otherwise, with
        // cdMinutes 5 and a last watch at 100 seconds, the button turns on once the clock passes
        // 400.
        m_videoBtn.isEnabled = GlobalVars.Ads.CanPlayVideo(videoId)
            && (lastWatchTime == 0 || Timer.GetSysTimeSinceStartUp() - lastWatchTime > cdMinutes * 60);
    }

    /// <summary>
    /// Must run before any button is pressed, since the clicks call these actions directly.
    /// </summary>
    public void SetButtonEvent(Action giveUp, Action playWithGold, Action playWithVideo)
    {
        m_giveUp = giveUp;
        m_playWithGold = playWithGold;
        m_playWithVideo = playWithVideo;
    }

    public void ShowFestival()
    {
        // The festival message names no colour, so the icon is hidden; ShowColor turns it back on.
        m_icon.gameObject.SetActive(false);
        m_message.text = Localization.Get("GameEndConfirmFestival");
    }

    public void ShowCollection(TBlockColor color, int count)
    {
        // The localized text takes the count as its {0}.
        ShowColor(color, string.Format(Localization.Get("GameEndConfirmCollection"), count));
    }

    public void ShowNormal(TBlockColor color, int leftCount)
    {
        ShowColor(color, string.Format(Localization.Get("GameEndConfirmNormal"), leftCount));
    }

    void ShowColor(TBlockColor color, string message)
    {
        m_icon.gameObject.SetActive(true);
        m_icon.spriteName = GameUitil.CollectColorToIcon(color, false);
        m_message.text = message;
    }
}
