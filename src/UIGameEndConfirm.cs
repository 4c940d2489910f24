using System;

/// <summary>
/// The "are you sure?" pop-up shown before giving up a level.
/// </summary>
public class UIGameEndConfirm : UIWindow
{
    public void SetVideoState(float lastWatchTime, int cdMinutes, string videoId)
    {
        throw new System.NotImplementedException();
    }

    public void SetButtonEvent(Action giveUp, Action playWithGold, Action playWithVideo)
    {
        throw new System.NotImplementedException();
    }

    public void ShowFestival()
    {
        throw new System.NotImplementedException();
    }

    public void ShowCollection(TBlockColor color, int count)
    {
        throw new System.NotImplementedException();
    }

    public void ShowNormal(TBlockColor color, int leftCount)
    {
        throw new System.NotImplementedException();
    }
}
