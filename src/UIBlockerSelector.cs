/// <summary>
/// The map-area selector opened from the HUD's map button.
/// </summary>
public class UIBlockerSelector : UIWindow
{
}
