using System.Linq;

/// <summary>
/// The server's notices: the unread ones show, and count as read.
/// </summary>
public class UIServerNotice : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => LoginState.Instance.ClosePopUpWindow());
    }

    public override void OnShow()
    {
        base.OnShow();
        CloudNotice[] unread = CloudStore.Instance.LocalNotice.Where(p => !p.IsRead).ToArray();
        GetChildComponent<UILabel>("ContentTxt").text = string.Join("\n", unread.Select(p => p.Content));
        foreach (CloudNotice notice in unread)
        {
            notice.IsRead = true;
        }
    }
}
