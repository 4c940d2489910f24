/// <summary>
/// The player's (or a friend's) profile window.
/// </summary>
public class UIUserInfo : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => LoginState.Instance.ClosePopUpWindow());
    }

    /// <summary>Pops the profile up: an empty userId is the player, with the stages and stars; a friend shows the name only.</summary>
    public void ShowDetailsByUserId(string userId, string name, string headUrl)
    {
        bool me = string.IsNullOrEmpty(userId);
        GetChildComponent<UILabel>("NameTxt").text = me ? Localization.Get("Me") : name;
        GetChildComponent<UnityEngine.Transform>("StatBoard").gameObject.SetActive(me);
        GetChildComponent<UILabel>("StageTxt").text = LocalUser.Current.FinishedStageCount.ToString();
        GetChildComponent<UILabel>("StarTxt").text = LocalUser.Current.TotalStar.ToString();
        LoginState.Instance.PopUpWindow(this);
    }
}
