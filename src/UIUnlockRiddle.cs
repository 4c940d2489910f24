/// <summary>
/// The pop-up that announces a newly unlocked riddle stage.
/// </summary>
public class UIUnlockRiddle : UIWindow
{
}
