/// <summary>
/// The server's notices.
/// </summary>
public class UIServerNotice : UIWindow
{
}
