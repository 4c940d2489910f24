/// <summary>
/// The player's (or a friend's) profile window.
/// </summary>
public class UIUserInfo : UIWindow
{
    public void ShowDetailsByUserId(string userId, string name, string headUrl)
    {
        throw new System.NotImplementedException();
    }
}
