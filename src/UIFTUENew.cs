/// <summary>
/// The first-time tutorial on the map: OKBtn ends it and opens the stage to play.
/// </summary>
public class UIFTUENew : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        GetChildComponent<UILabel>("TipTxt").text = Localization.Get("MapFtueTip");
        AddChildComponentMouseClick("OKBtn", () =>
        {
            EndFTUE();
            MapController.Instance.ClickStage(LocalUser.Current.StageAvailableCount);
        });
    }

    public void EndFTUE()
    {
        HideWindow(true);
    }
}
