/// <summary>
/// The banner shown at a level's start and end.
/// </summary>
public class UIStageTarget : UIWindow
{
    /// <summary>What the banner shows.</summary>
    public enum TargetMode
    {
        GameFailed,
    }

    public TargetMode Mode { get; set; }

    public override void OnShow()
    {
        base.OnShow();
        GetChildComponent<UILabel>("Title").text = Localization.Get(Mode.ToString());
    }
}
