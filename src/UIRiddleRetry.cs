/// <summary>
/// The riddle entry window opened from the HUD.
/// </summary>
public class UIRiddleRetry : UIWindow
{
}
