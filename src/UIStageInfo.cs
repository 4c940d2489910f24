/// <summary>
/// The pop-up with a stage's number, stars, steps and targets, and the play button. It shows
/// GlobalVars.CurStageNum: its opener sets that first.
/// </summary>
public class UIStageInfo : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("PlayBtn", () => MainGameState.Play(GlobalVars.CurStageNum,
            GlobalVars.CurAppFlow == TAppFlow.RiddleScreen ? TAppFlow.GameMode_Riddle : TAppFlow.GameMode_Normal));
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }

    /// <summary>Takes the riddle screen's dark off when this pop-up was opened from there.</summary>
    public override void OnCloseWindow()
    {
        base.OnCloseWindow();
        if (GlobalVars.CurAppFlow == TAppFlow.RiddleScreen)
        {
            UIRiddle.Back();
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        int stage = GlobalVars.CurStageNum;
        StageData data = StageData.CreateStageData();
        data.LoadCurrentStage();
        GlobalVars.CurStageData = data;
        GetChildComponent<UILabel>("Title").text = string.Format(Localization.Get("StageInfoTitle"), stage);
        GetChildComponent<UILabel>("StepNum").text = data.StepLimit.ToString();
        UIGameHead.ShowStars(this, GlobalVars.CurAppFlow == TAppFlow.RiddleScreen ? 0 : LocalUser.Current.StageStars[stage - 1]);
        UIGameHead.ShowTargets(this, data.CollectColors, data.CollectCount);
        UILabel bomb = GetChildComponent<UILabel>("TimeBomb");
        bomb.gameObject.SetActive(data.TimeBombStep > 0);
        bomb.text = data.TimeBombStep.ToString();
    }
}
