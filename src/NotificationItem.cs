/// <summary>
/// A local notification that the game has scheduled and shows on the map when it is due.
/// </summary>
public class NotificationItem
{
    /// <summary>Its text, localized.</summary>
    public string Text;
}
