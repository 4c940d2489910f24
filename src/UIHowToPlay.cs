/// <summary>
/// The help pages.
/// </summary>
public class UIHowToPlay : UIWindow
{
}
