using System;
using System.Reflection;
using KiiCorp.Cloud.Storage;

/// <summary>
/// The cloud login: its state, the current user, automatic login and the upload of the player's data.
/// The device logs in as an anonymous user whose token is kept in DB, so the same user comes back.
/// </summary>
public class CloudLoginManager
{
    const string KEY_TOKEN = "KiiAccessToken";

    public static CloudLoginManager Instance;

    public KiiLoginState CurrLoginState;

    public CloudUser CurrentUser;

    /// <summary>Runs each time a login succeeds.</summary>
    public Action OnLoginSuccess;

    public CloudLoginManager()
    {
        Instance = this;
    }

    /// <summary>Logs in with the saved token, or as a new device user; OffLine when the server can't be reached.</summary>
    public void RetryAutoLogin()
    {
        if (CurrLoginState == KiiLoginState.LoginSuccess)
        {
            return;
        }
        CurrLoginState = KiiLoginState.Logining;
        string token = DB.GetString(KEY_TOKEN);
        if (token == string.Empty)
        {
            KiiUser.RegisterAsPseudoUser(OnLogin);
            return;
        }
        KiiUser.LoginWithToken(token, (user, error) =>
        {
            // A token that the server no longer knows gets a new device user.
            if (error is CloudException && ((CloudException)error).Status == 401)
            {
                KiiUser.RegisterAsPseudoUser(OnLogin);
            }
            else
            {
                OnLogin(user, error);
            }
        });
    }

    void OnLogin(KiiUser user, Exception error)
    {
        if (error != null)
        {
            CurrLoginState = KiiLoginState.OffLine;
            return;
        }
        DB.SetString(KEY_TOKEN, user.AccessToken);
        DB.Save();
        CurrentUser = new CloudUser(user);
        CurrLoginState = KiiLoginState.LoginSuccess;
        CurrentUser.ReadMessages(null);
        if (OnLoginSuccess != null)
        {
            OnLoginSuccess();
        }
    }

    /// <summary>Saves the LocalUser fields and properties as the user's record on the cloud.</summary>
    public void UploadUserData(Action onSuccess = null, Action onError = null)
    {
        if (CurrLoginState != KiiLoginState.LoginSuccess)
        {
            if (onError != null)
            {
                onError();
            }
            return;
        }
        foreach (FieldInfo field in typeof(LocalUser).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            CurrentUser.User[field.Name] = field.GetValue(LocalUser.Current);
        }
        foreach (PropertyInfo property in typeof(LocalUser).GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            CurrentUser.User[property.Name] = property.GetValue(LocalUser.Current);
        }
        CurrentUser.User.Update((user, error) =>
        {
            Action next = error == null ? onSuccess : onError;
            if (next != null)
            {
                next();
            }
        });
    }
}
