/// <summary>
/// The notice that challenges are open.
/// </summary>
public class UIChallengeNotice : UIWindow
{
    /// <summary>The window shown again when the notice closes.</summary>
    public UIWindow BackWindow { get; set; }
}
