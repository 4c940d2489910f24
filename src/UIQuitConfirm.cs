/// <summary>
/// The pop-up that asks whether to quit the game.
/// </summary>
public class UIQuitConfirm : UIWindow
{
}
