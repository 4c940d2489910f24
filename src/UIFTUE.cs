/// <summary>
/// The first-time tutorial's pointer and text in a level.
/// </summary>
public class UIFTUE : UIWindow
{
    /// <summary>Ends the tutorial of the current stage: the window goes and the stage counts as taught.</summary>
    public void EndFTUEStep()
    {
        HideWindow(true);
        LocalUser.Current.StageFTUEFinished = GlobalVars.CurStageNum;
    }
}
