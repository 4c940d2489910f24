using System.Linq;
using UnityEngine;

/// <summary>
/// A level's play: steps, score, fail reason, pause and the level's animations and music. The board
/// (the level state's stand-in) changes PlayingStageData and adds the score.
/// </summary>
public class GameLogic
{
    /// <summary>Counters of the level being played.</summary>
    public class Statistics
    {
        public int addStepCount;
    }

    public static GameLogic Singleton;

    /// <summary>Steps added by the last continue.</summary>
    public int m_extraStepAdded;

    /// <summary>The stage as it is being played: steps and bomb moves left, pieces collected.</summary>
    public StageData PlayingStageData;

    public Statistics RuntimeStatistics = new Statistics();

    int m_progress;
    TGameFailReason m_failReason = TGameFailReason.None;
    TGameFlow m_flow = TGameFlow.EGameState_Playing;

    public GameLogic(StageData stage)
    {
        Singleton = this;
        PlayingStageData = stage.CreatePlayingData();
    }

    public bool IsPaused { get; private set; }

    /// <summary>The score reached in the level.</summary>
    public int GetProgress()
    {
        return m_progress;
    }

    public void AddProgress(int points)
    {
        m_progress += points;
    }

    /// <summary>The stars of the score: the star scores reached, and at least one for a won stage.</summary>
    public int GetStar()
    {
        int stars = GlobalVars.CurStageData.StarScore.Count(score => m_progress >= score);
        return IsStageFinish() ? Mathf.Max(1, stars) : stars;
    }

    /// <summary>Whether every colour target of the stage is met.</summary>
    public bool IsStageFinish()
    {
        return GlobalVars.CurStageData.CollectCount.Select((count, i) => PlayingStageData.CollectCount[i] >= count).All(met => met);
    }

    public TGameFailReason GetFailReason()
    {
        return m_failReason;
    }

    public void SetGameFailReason(TGameFailReason reason)
    {
        m_failReason = reason;
    }

    public TGameFlow GetGameFlow()
    {
        return m_flow;
    }

    public void SetGameFlow(TGameFlow flow)
    {
        m_flow = flow;
    }

    public void PauseGame()
    {
        IsPaused = true;
    }

    public void ResumeGame(bool playMusic = false)
    {
        IsPaused = false;
        if (playMusic)
        {
            PlayMusic();
        }
    }

    public void PlayMusic()
    {
        if (GlobalVars.UseMusic)
        {
            AudioController.PlayMusic("GameMusic");
        }
    }

    public void AddStep(int step)
    {
        PlayingStageData.StepLimit += step;
        UIWindowManager.Singleton.GetUIWindow<UIGameHead>().OnChangeStep(step);
    }

    public void AddTimeBombCountDownStep(int step)
    {
        PlayingStageData.TimeBombStep += step;
        UIWindowManager.Singleton.GetUIWindow<UIGameHead>().OnChangeStep(0);
    }

    public void PlayAddStepAnim()
    {
        PlayAnim("AddStep");
    }

    /// <summary>Plays the time bomb's explosion; returns its length in seconds.</summary>
    public float PlayTimeBombBombedAnimation()
    {
        return PlayAnim("TimeBombBombed").length;
    }

    public void PlayEndGameAnim(bool win)
    {
        PlayAnim(win ? "GameWin" : "GameLose");
    }

    /// <summary>Hides or shows the board and the level's bars.</summary>
    public void HideUI(bool hide)
    {
        GameState.Instance.GameArea.SetActive(!hide);
        UIWindow[] bars = { UIWindowManager.Singleton.GetUIWindow<UIGameHead>(), UIWindowManager.Singleton.GetUIWindow<UIGameBottom>() };
        foreach (UIWindow bar in bars)
        {
            if (hide)
            {
                bar.HideWindow();
            }
            else
            {
                bar.ShowWindow();
            }
        }
    }

    /// <summary>Plays the board's animation and its sound.</summary>
    AnimationState PlayAnim(string name)
    {
        if (GlobalVars.UseSFX)
        {
            AudioController.Play(name);
        }
        Animation anim = GameState.Instance.GameArea.GetComponent<Animation>();
        anim.Play(name);
        return anim[name];
    }
}
