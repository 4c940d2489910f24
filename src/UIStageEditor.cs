/// <summary>
/// The developer's stage editor.
/// </summary>
public class UIStageEditor : UIWindow
{
}
