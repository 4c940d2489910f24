/*
 * After the base handling, passes the popped item to the UINoticeAlert window and hands that
 * window to MapPopManager.SetPopWindowInMap together with the value 5.
 */
using UnityEngine;

public class CookyNotification : NotificationManager
{
    public CookyNotification()
    {
    }

    protected override void DoPopNotification(NotificationItem item)
    {
        base.DoPopNotification(item);

        UIWindowManager.Singleton.GetUIWindow<UINoticeAlert>().SetPushItem(item);

        MapPopManager.SetPopWindowInMap(
            UIWindowManager.Singleton.GetUIWindow<UINoticeAlert>(),
            5);
    }
}
