/// <summary>
/// The story pop-up with the new map area's text.
/// </summary>
public class UIStory : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", () => LoginState.Instance.ClosePopUpWindow());
    }

    /// <summary>The newest stage's area and its story; with birdFly the bird that has carried the head there shows too.</summary>
    public void ShowAreaText(bool birdFly)
    {
        int area = MapController.Instance.GetMapAreaIndex(LocalUser.Current.StageAvailableCount) + 1;
        GetChildComponent<UILabel>("TitleTxt").text = string.Format(Localization.Get("MapArea"), area);
        GetChildComponent<UILabel>("StoryTxt").text = Localization.Get("MapStory" + area);
        GetChildComponent<UnityEngine.Transform>("Bird").gameObject.SetActive(birdFly);
    }
}
