/// <summary>
/// The end-of-level window: the stage's result, stars and score, with the retry and next buttons.
/// </summary>
public class UIRetry : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        // Retry replays the same stage in the same app flow; next and close make the same call,
        // which just quits the level.
        AddChildComponentMouseClick("RetryBtn", () => MainGameState.Play(GlobalVars.CurStageNum, GlobalVars.CurAppFlow));
        AddChildComponentMouseClick("NextBtn", () => GameState.Instance.QuitGame());
        AddChildComponentMouseClick("CloseBtn", () => GameState.Instance.QuitGame());
    }

    public override void OnShow()
    {
        base.OnShow();
        // won drives everything below: a failure shows zero stars, the heart-loss marker and no
        // next button, while a win shows the earned stars and hides the marker.
        bool won = GameLogic.Singleton.IsStageFinish();
        GetChildComponent<UILabel>("Title").text = Localization.Get(won ? "StageClear" : "GameFailed");
        // StageInfoTitle is a format string that takes the stage number as its first argument.
        GetChildComponent<UILabel>("StageNum").text = string.Format(Localization.Get("StageInfoTitle"), GlobalVars.CurStageNum);
        GetChildComponent<UILabel>("Score").text = GameLogic.Singleton.GetProgress().ToString();
        UIGameHead.ShowStars(this, won ? GameLogic.Singleton.GetStar() : 0);
        GetChildComponent<UnityEngine.Transform>("ReduceHeart").gameObject.SetActive(!won);
        GetChildComponent<UnityEngine.Transform>("NextBtn").gameObject.SetActive(won);
    }
}
