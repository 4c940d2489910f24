/// <summary>
/// The window for finding and adding friends.
/// </summary>
public class UIAddFriend : UIWindow
{
    public void ShowAddFriendUI()
    {
        throw new System.NotImplementedException();
    }
}
