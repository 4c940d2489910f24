/// <summary>
/// The pop-up that shortens a riddle box's opening time.
/// </summary>
public class UIRiddleReduceTime : UIWindow
{
}
