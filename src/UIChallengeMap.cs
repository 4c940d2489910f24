/// <summary>
/// The challenge map: this month's challenge stages, the player's progress, and the play button of
/// the next stage.
/// </summary>
public class UIChallengeMap : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("PlayBtn", () => MainGameState.Play(
            ChallengeManager.GetChallengeStages(GlobalVars.TimeNow)[ChallengeManager.CurrChallengeProgress], TAppFlow.GameMode_Challenge));
        AddChildComponentMouseClick("CloseBtn", () =>
        {
            if (BaseApplication.BaseSingleton.mCurGameState is GameState)
            {
                GameState.Instance.QuitGame();
            }
            else
            {
                HideWindow(true);
            }
        });
    }

    public override void OnShow()
    {
        base.OnShow();
        GetChildComponent<UIButton>("CloseBtn").gameObject.SetActive(true);
    }

    /// <summary>Shows the map under the continue offers of a lost challenge stage, without its buttons.</summary>
    public void ShowGameEnd()
    {
        ShowWindow();
        GetChildComponent<UIButton>("PlayBtn").gameObject.SetActive(false);
        GetChildComponent<UIButton>("CloseBtn").gameObject.SetActive(false);
    }

    /// <summary>Shows the stages; with moveToCurrent the marker goes to the stage to play next.</summary>
    public void Refresh(bool moveToCurrent)
    {
        int[] stages = ChallengeManager.GetChallengeStages(GlobalVars.TimeNow);
        bool done = ChallengeManager.CurrChallengeProgress >= stages.Length;
        GetChildComponent<UILabel>("Stages").text = ChallengeManager.GetChallengeStageStr(GlobalVars.TimeNow);
        GetChildComponent<UIButton>("PlayBtn").gameObject.SetActive(!done);
        if (moveToCurrent && !done)
        {
            GetChildComponent<UILabel>("Marker").text = stages[ChallengeManager.CurrChallengeProgress].ToString();
        }
    }

    public void RefreshRank()
    {
        GetChildComponent<UILabel>("Rank").text = string.Format("{0}/{1}", ChallengeManager.CurrChallengeProgress,
            ChallengeManager.GetChallengeStages(GlobalVars.TimeNow).Length);
    }
}
