/// <summary>
/// The bottom bar of the riddle screen, with the dark overlay.
/// </summary>
public class UIRiddleBottom : UIWindow
{
    public void ShowDark(bool dark)
    {
        GetChildComponent<UISprite>("Dark").gameObject.SetActive(dark);
    }

    /// <summary>Shows the stars of the current riddle stage.</summary>
    public void RefreshStar()
    {
        int star1, star2, star3;
        RiddleManager.Singleton.GetSubLevelStar(RiddleManager.Singleton.CurStageNum, out star1, out star2, out star3);
        GetChildComponent<UILabel>("StarTxt").text = (star1 + star2 + star3) + "/9";
    }
}
