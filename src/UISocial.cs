/// <summary>
/// The social window: friends and messages.
/// </summary>
public class UISocial : UIWindow
{
    public void ShowSocialUI()
    {
        throw new System.NotImplementedException();
    }
}
