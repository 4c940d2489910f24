/// <summary>
/// The achievements window: how many achievements have a reward to take.
/// </summary>
public class UIArchivement : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => LoginState.Instance.ClosePopUpWindow());
    }

    public override void OnShow()
    {
        base.OnShow();
        ArchivementManager.Instance.RefreshArchivement();
        GetChildComponent<UILabel>("RewardCountTxt").text = ArchivementManager.Instance.CanGetRewardAchivementCount.ToString();
    }
}
