/// <summary>
/// The pop-up shown when the player has no hearts left.
/// </summary>
public class UINoMoreHearts : UIWindow
{
    /// <summary>The stage the player tried to play; -1 when opened from the HUD.</summary>
    public static int ClickedStageNumber;
}
