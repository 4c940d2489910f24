/// <summary>
/// The pop-up with a stage's targets and the play button.
/// </summary>
public class UIStageInfo : UIWindow
{
}
