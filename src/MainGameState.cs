using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The level state: plays one stage. Its root object "Board" stands in for the match-3 board: a tap
/// on it is one move, which uses a step, clears a few pieces of random colours (they count for the
/// colour targets and for the collection event), adds their points and counts the time bomb down.
/// The stage is won when every colour target is met, and lost when the steps run out or the bomb goes
/// off and the player gives up the continues of UIGameEnd.
/// </summary>
public class MainGameState : GameState
{
    const int PiecePoints = 10;

    int m_stage;
    TAppFlow m_flow;
    bool m_ended;
    bool m_won;

    public MainGameState(int stage, TAppFlow flow)
    {
        m_stage = stage;
        m_flow = flow;
    }

    /// <summary>Starts a stage in place of the current state: takes a heart, or opens UINoMoreHearts.</summary>
    public static void Play(int stage, TAppFlow flow)
    {
        if (!HeartManager.UseHeart())
        {
            UINoMoreHearts.ClickedStageNumber = stage;
            BaseApplication.BaseSingleton.mCurGameState.PopUpSubWindow(UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>());
            return;
        }
        BaseApplication.BaseSingleton.ChangeState(new MainGameState(stage, flow));
    }

    public override void OnEnter()
    {
        base.OnEnter();
        Instance = this;
        FestivalManager.Instance.CloseFestivalMap();
        UIWindowManager.Singleton.GetUIWindow<UIRiddle>().HideWindow();
        GlobalVars.CurStageNum = m_stage;
        GlobalVars.CurAppFlow = m_flow;
        GlobalVars.CurStageData = StageData.CreateStageData();
        GlobalVars.CurStageData.LoadCurrentStage();
        new GameLogic(GlobalVars.CurStageData);
        GameArea = new GameObject("Board");
        GameArea.AddComponent<UILabel>();
        GameArea.AddComponent<Animation>();
        GameArea.AddComponent<UIButton>();
        GameArea.AddChildComponentMouseClick(OnBoardTap);
        HudManager.Instance.JustShowMainMenu();
        GameLogic.Singleton.HideUI(false);
        if (GameEnviroment.Instance.OpenDevModeOnMobile)
        {
            UIWindowManager.Singleton.GetUIWindow<UIDevTipInGame>().ShowWindow();
        }
        GameLogic.Singleton.PlayMusic();
    }

    public override void OnExit()
    {
        base.OnExit();
        GameLogic.Singleton.HideUI(true);
        UnityEngine.Object.Destroy(GameArea);
        UIWindowManager.Singleton.GetUIWindow<UIDevTipInGame>().HideWindow();
        UIWindowManager.Singleton.GetUIWindow<UIStageTarget>().HideWindow();
        if (m_ended)
        {
            AfterStage(m_won);
        }
        GlobalVars.CurAppFlow = TAppFlow.Map;
    }

    /// <summary>
    /// The after-stage hook: runs once per played stage as the player leaves it (for the map, or to play
    /// it again), won or lost; GlobalVars.CurStageNum, CurAppFlow and GameLogic.Singleton still tell the
    /// stage, its mode and its score. The first win of the newest normal stage opens the next stage here
    /// (after the end windows, which ask whether it is the first win). Collection and chasing count only the
    /// newest stage, so they come before that; the map pop-ups, festival and riddle after it.
    /// </summary>
    void AfterStage(bool won)
    {
        if (won)
        {
            CollectionManager.Instance.AddCollectCount();
            ChasingManager.Instance.ChangeStateWhenWin(m_stage);
        }
        else
        {
            CollectionManager.Instance.ClearTempCollect();
        }
        LocalUser user = LocalUser.Current;
        if (won && IsNormalStage() && m_stage == user.StageAvailableCount && user.FinishedStageCount < m_stage)
        {
            user.FinishedStageCount = m_stage;
            if (m_stage < CapsConfig.TotalStageCount)
            {
                user.StageAvailableCount = m_stage + 1;
                user.NeedMoveHeadToNextStage = 1;
            }
        }
        if (IsNormalStage())
        {
            LoginState.QueueStagePops(won);
        }
        if (FestivalManager.Instance.isFestivalMode)
        {
            if (won)
            {
                FestivalManager.Instance.CurrentActivity.LevelWin();
            }
            else
            {
                FestivalManager.Instance.LevelFail();
            }
        }
        else if (won && m_flow == TAppFlow.GameMode_Riddle)
        {
            RiddleManager.Singleton.PassCurrentSubLevel(GameLogic.Singleton.GetStar(), GameLogic.Singleton.GetProgress());
        }
    }

    /// <summary>One move of the board stand-in.</summary>
    void OnBoardTap()
    {
        GameLogic logic = GameLogic.Singleton;
        if (logic.GetGameFlow() != TGameFlow.EGameState_Playing || logic.IsPaused || GetPopUpWindow() != null)
        {
            return;
        }
        StageData play = logic.PlayingStageData;
        TBlockColor[] cleared = new TBlockColor[UnityEngine.Random.Range(3, 6)];
        for (int i = 0; i < cleared.Length; i++)
        {
            cleared[i] = (TBlockColor)UnityEngine.Random.Range(1, StageData.ColorCount + 1);
            int target = Array.IndexOf(play.CollectColors, cleared[i]);
            if (target >= 0 && play.CollectCount[target] < GlobalVars.CurStageData.CollectCount[target])
            {
                play.CollectCount[target]++;
            }
            if (IsNormalStage())
            {
                CollectionManager.Instance.AddTempCollect(cleared[i]);
            }
        }
        play.StepLimit--;
        bool hasBomb = GlobalVars.CurStageData.TimeBombStep > 0;
        if (hasBomb)
        {
            play.TimeBombStep--;
        }
        logic.AddProgress(cleared.Length * PiecePoints);
        GameArea.GetComponent<UILabel>().text = string.Format(Localization.Get("BoardCleared"), string.Join(" ", cleared));
        UIWindowManager.Singleton.GetUIWindow<UIGameHead>().OnChangeStep(-1);

        if (logic.IsStageFinish())
        {
            Win();
            return;
        }
        bool stepOut = play.StepLimit <= 0;
        bool bombed = hasBomb && play.TimeBombStep <= 0;
        if (stepOut || bombed)
        {
            logic.SetGameFailReason(stepOut && bombed ? TGameFailReason.StepLimitAndTimeBombIsBombed
                : bombed ? TGameFailReason.TimeBombIsBombed : TGameFailReason.StepLimit);
            logic.SetGameFlow(TGameFlow.EGameState_End);
            logic.PauseGame();
            PopUpGameEndUI();
        }
    }

    void Win()
    {
        GameLogic.Singleton.SetGameFlow(TGameFlow.EGameState_End);
        GameLogic.Singleton.PlayEndGameAnim(true);
        EndStage(true);
        if (m_flow == TAppFlow.GameMode_Challenge)
        {
            PopUpChallengeStageUI(true);
            return;
        }
        PiggyManager.Instance.IsCanOpenPiggy();
        if (PiggyManager.Instance.GetOpenState(m_stage) || PiggyManager.Instance.isPiggyOpen)
        {
            PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIPiggyEffect>());
        }
        else
        {
            PopUpRetryUI(false);
        }
    }

    bool IsNormalStage()
    {
        return m_flow == TAppFlow.GameMode_Normal && !FestivalManager.Instance.isFestivalMode;
    }

    /// <summary>
    /// Counts the stage's end once: won (before the end windows) or lost (when the continues are given
    /// up or the level is quit). A won normal stage keeps its best stars and score.
    /// </summary>
    void EndStage(bool won)
    {
        if (m_ended)
        {
            return;
        }
        m_ended = true;
        m_won = won;
        GameStatistics.StageStatistics statistics = LocalUser.Current.GameStatistics.GetStageStatistics();
        DB.SetInt("ContinuousFailCount", won ? 0 : DB.GetInt("ContinuousFailCount") + 1);
        if (!won)
        {
            statistics.FaileCount++;
            return;
        }
        statistics.WinCount++;
        DB.SetLong("PassStageTime", GlobalVars.TimeUtcNow.Ticks);
        if (m_flow == TAppFlow.GameMode_Challenge)
        {
            ChallengeManager.CurrChallengeProgress++;
            MissionManager.Instance.AddProgress(MissionManager.MissionType.Challenge, 1);
        }
        if (!IsNormalStage())
        {
            return;
        }
        LocalUser user = LocalUser.Current;
        int index = m_stage - 1;
        int stars = GameLogic.Singleton.GetStar();
        MissionManager.Instance.AddProgress(MissionManager.MissionType.WinStage, 1);
        MissionManager.Instance.AddProgress(MissionManager.MissionType.Star, stars);
        if (stars > user.StageStars[index])
        {
            user.StageStars[index] = stars;
            DB.SetIntArray("StageStars", user.StageStars);
        }
        if (GameLogic.Singleton.GetProgress() > user.StageScores[index])
        {
            user.StageScores[index] = GameLogic.Singleton.GetProgress();
            DB.SetIntArray("StageScores", user.StageScores);
        }
    }

    public override void PopUpQuitGameUI(bool confirm = true)
    {
        if (!confirm)
        {
            QuitGame();
            return;
        }
        GameLogic.Singleton.PauseGame();
        UIMessageBox.ShowConfirm(Localization.Get("QuitLevelConfirm"), true, () =>
        {
            ClosePopUpWindow();
            GameLogic.Singleton.ResumeGame();
        }, QuitGame);
    }

    protected override void QuitChallenge(bool submitData = true)
    {
        EndStage(GameLogic.Singleton.IsStageFinish());
        if (submitData)
        {
            ChallengeManager.Save();
        }
        BackToMap();
    }

    /// <summary>Leaves the level for the map; a stage not won yet counts as lost.</summary>
    public override void QuitGame()
    {
        if (m_flow == TAppFlow.GameMode_Challenge)
        {
            QuitChallenge();
            return;
        }
        EndStage(GameLogic.Singleton.IsStageFinish());
        BackToMap();
    }

    public override void PopUpGameEndUI()
    {
        if (m_flow == TAppFlow.GameMode_Challenge)
        {
            PopUpGameEndSpecialUI();
            return;
        }
        UIGameEnd ui = UIWindowManager.Singleton.GetUIWindow<UIGameEnd>();
        ui.RefreshBoard();
        PopUpWindow(ui);
    }

    /// <summary>The continue offers of a challenge stage, over the challenge map.</summary>
    public override void PopUpGameEndSpecialUI()
    {
        UIChallengeMap map = UIWindowManager.Singleton.GetUIWindow<UIChallengeMap>();
        PopUpWindow(map);
        map.ShowGameEnd();
        UIGameEnd ui = UIWindowManager.Singleton.GetUIWindow<UIGameEnd>();
        ui.RefreshBoard();
        PopUpSubWindow(ui);
    }

    /// <summary>After the stage: the hard stage's rewards on its first win, else the retry window.</summary>
    public override void PopUpRetryUI(bool bShowReduceHeart)
    {
        EndStage(!bShowReduceHeart);
        UIWindowManager.Singleton.GetUIWindow<UIPiggyEffect>().PopUpRetryUI();
    }

    public override void PopUpChallengeStageUI(bool refresh = true)
    {
        EndStage(GameLogic.Singleton.IsStageFinish());
        UIChallengeMap map = UIWindowManager.Singleton.GetUIWindow<UIChallengeMap>();
        PopUpWindow(map);
        map.Refresh(refresh);
        map.RefreshRank();
    }

    /// <summary>Leaves for the map: a festival stage for the festival map, a riddle sub-level for its riddle screen.</summary>
    public override void BackToMap()
    {
        if (FestivalManager.Instance.isFestivalMode)
        {
            FestivalManager.Instance.ShowFestivalMap();
            return;
        }
        BaseApplication.BaseSingleton.ChangeState(new LoginState());
        if (m_flow == TAppFlow.GameMode_Riddle)
        {
            UIWindowManager.Singleton.GetUIWindow<UIRiddle>().ShowWindow();
        }
    }
}
