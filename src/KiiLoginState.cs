/// <summary>
/// The state of the cloud login.
/// </summary>
public enum KiiLoginState
{
    Logining,
    LoginSuccess,
    OffLine,
}
