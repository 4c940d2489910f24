using System;

/// <summary>
/// The loading screen shown while the game changes screens.
/// </summary>
public class UILoading : UIWindow
{
    public static void ShowLoading(Action onShown, float minTime, Action onHidden)
    {
        throw new System.NotImplementedException();
    }

    public static void HideLoading(Action onHidden)
    {
        throw new System.NotImplementedException();
    }
}
