using System;

/// <summary>
/// The wait shown while the game logs in to the cloud.
/// </summary>
public class UIConnectWaitting : UIWindow
{
    /// <summary>Shows the wait until the login is done or off line, then runs onConnected.</summary>
    public void ShowConnecting(Action onConnected)
    {
        throw new System.NotImplementedException();
    }
}
