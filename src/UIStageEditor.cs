/// <summary>
/// The developer's stage editor.
/// </summary>
public class UIStageEditor : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => HideWindow(true));
    }
}
