/// <summary>
/// Schedules the game's local notifications and pops the due ones on the map.
/// </summary>
public class NotificationManager
{
    public static NotificationManager Singleton;

    public void PopNotification()
    {
        throw new System.NotImplementedException();
    }

    protected virtual void DoPopNotification(NotificationItem item)
    {
        throw new System.NotImplementedException();
    }
}
