/// <summary>
/// The window for adding friends: it shows the player's own id and sends a friend request to the id
/// typed in.
/// </summary>
public class UIAddFriend : UIWindow
{
    UILabel m_result;
    UIInput m_friendId;

    public override void OnCreate()
    {
        m_result = GetChildComponent<UILabel>("Result");
        m_friendId = GetChildComponent<UIInput>("FriendId");
        // Closes the top pop-up, normally this window, and the window under it comes back.
        AddChildComponentMouseClick("CloseBtn", () => LoginState.Instance.ClosePopUpWindow());
        AddChildComponentMouseClick("SendBtn", OnSend);
    }

    public void ShowAddFriendUI()
    {
        // Without a successful cloud login the player gets a notice and the window is not pushed.
        if (CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess)
        {
            UIMessageBox.Show(Localization.Get("NoticeNeedInternet"));
            return;
        }
        GetChildComponent<UILabel>("MyId").text = CloudLoginManager.Instance.CurrentUser.User.ID;
        m_result.text = string.Empty;
        LoginState.Instance.PopUpWindow(this);
    }

    void OnSend()
    {
        // An empty id sends nothing and leaves the field as it is.
        if (m_friendId.value == string.Empty)
        {
            return;
        }
        // The first callback writes the sent notice into Result, the second the no-internet
        // notice; the id is passed here, before the field is cleared below.
        CloudStore.Instance.UploadGameMessage(m_friendId.value, KiiMsgType.SendFriendRequest,
            () => m_result.text = Localization.Get("FriendRequestSent"),
            () => m_result.text = Localization.Get("NoticeNeedInternet"), string.Empty);
        m_friendId.value = string.Empty;
    }
}
