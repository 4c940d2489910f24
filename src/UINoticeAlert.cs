/// <summary>
/// The pop-up that shows a due local notification on the map.
/// </summary>
public class UINoticeAlert : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", () => LoginState.Instance.ClosePopUpWindow());
    }

    public void SetPushItem(NotificationItem item)
    {
        GetChildComponent<UILabel>("ContentTxt").text = item.Text;
    }
}
