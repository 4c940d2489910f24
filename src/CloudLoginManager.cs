using System;

/// <summary>
/// The cloud login: its state, the current user, automatic login and the upload of the player's data.
/// </summary>
public class CloudLoginManager
{
    public static CloudLoginManager Instance;

    public KiiLoginState CurrLoginState;

    public CloudUser CurrentUser;

    public void RetryAutoLogin()
    {
        throw new System.NotImplementedException();
    }

    public void UploadUserData(Action onSuccess = null, Action onError = null)
    {
        throw new System.NotImplementedException();
    }
}
