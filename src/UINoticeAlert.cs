/// <summary>
/// The pop-up that shows a due local notification on the map.
/// </summary>
public class UINoticeAlert : UIWindow
{
    public void SetPushItem(NotificationItem item)
    {
        throw new System.NotImplementedException();
    }
}
