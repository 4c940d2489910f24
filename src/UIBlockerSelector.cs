/// <summary>
/// The map-area selector opened from the HUD's map button: a button "Area{n}" per area, on for the areas reached.
/// </summary>
public class UIBlockerSelector : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => LoginState.Instance.ClosePopUpWindow());
        for (int i = 0; i < AreaCount; i++)
        {
            int index = i;
            AddChildComponentMouseClick("Area" + (i + 1), () =>
            {
                LoginState.Instance.ClosePopUpWindow();
                MapController.Instance.ChangeMapArea(index, false);
            });
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        int reached = MapController.Instance.GetMapAreaIndex(LocalUser.Current.StageAvailableCount);
        for (int i = 0; i < AreaCount; i++)
        {
            GetChildComponent<UIButton>("Area" + (i + 1)).isEnabled = i <= reached;
        }
    }

    int AreaCount
    {
        get { return System.Math.Max(1, CapsConfig.MapBlockers.Count); }
    }
}
