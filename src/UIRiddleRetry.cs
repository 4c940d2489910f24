/// <summary>
/// The riddle entry window opened from the HUD: the open riddle stages with their stars; picking one
/// opens it in UIRiddle.
/// </summary>
public class UIRiddleRetry : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        // One button per riddle stage, named "Riddle1" up to "RiddleN" where N is
        // GetRiddleTotoalCount, and each is bound once when the window is made.
        for (int i = 1; i <= RiddleManager.Singleton.GetRiddleTotoalCount(); i++)
        {
            // Copies i so that each click handler captures its own stage; the lambda would
            // otherwise share the loop's single i and see its value after the loop.
            int stage = i;
            AddChildComponentMouseClick("Riddle" + i, () => OnPick(stage));
        }
        AddChildComponentMouseClick("CloseBtn", () => LoginState.Instance.ClosePopUpWindow());
    }

    public override void OnShow()
    {
        base.OnShow();
        RiddleManager riddles = RiddleManager.Singleton;
        for (int i = 1; i <= riddles.GetRiddleTotoalCount(); i++)
        {
            UIButton button = GetChildComponent<UIButton>("Riddle" + i);
            // A stage's button shows only when its open stage is at most the player's finished
            // stage count; with open stage 20 and 19 stages finished, it stays hidden.
            button.gameObject.SetActive(riddles.GetOpenStage(i) <= LocalUser.Current.FinishedStageCount);
            int star1, star2, star3;
            riddles.GetSubLevelStar(i, out star1, out star2, out star3);
            UIToolkits.FindComponent<UILabel>(button.transform, "Name").text = string.Format(Localization.Get("Riddle"), i);
            UIToolkits.FindComponent<UILabel>(button.transform, "StarTxt").text = (star1 + star2 + star3) + "/9";
            RiddleManager.LevelState state = riddles.GetLevelState(i);
            // The Aim marker shows only for the CAN_OPEN and CAN_GET states.
            UIToolkits.FindComponent<UISprite>(button.transform, "Aim").gameObject
                .SetActive(state == RiddleManager.LevelState.CAN_OPEN || state == RiddleManager.LevelState.CAN_GET);
        }
    }

    private void OnPick(int stage)
    {
        // Sets CurStageNum before ShowWindow, because ShowWindow runs UIRiddle's OnShow at once.
        LoginState.Instance.ClosePopUpWindow();
        RiddleManager.Singleton.CurStageNum = stage;
        UIWindowManager.Singleton.GetUIWindow<UIRiddle>().ShowWindow();
    }
}
