/// <summary>
/// The end-of-level window with the retry and next buttons.
/// </summary>
public class UIRetry : UIWindow
{
}
