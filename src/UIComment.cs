/// <summary>
/// The rate-us pop-up.
/// </summary>
public class UIComment : UIWindow
{
}
