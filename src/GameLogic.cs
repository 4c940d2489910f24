/// <summary>
/// A level's play: steps, score, fail reason, pause and the level's animations and music.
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

    public StageData PlayingStageData;

    public Statistics RuntimeStatistics = new Statistics();

    /// <summary>The score reached in the level.</summary>
    public int GetProgress()
    {
        throw new System.NotImplementedException();
    }

    public bool IsStageFinish()
    {
        throw new System.NotImplementedException();
    }

    public TGameFailReason GetFailReason()
    {
        throw new System.NotImplementedException();
    }

    public void SetGameFailReason(TGameFailReason reason)
    {
        throw new System.NotImplementedException();
    }

    public TGameFlow GetGameFlow()
    {
        throw new System.NotImplementedException();
    }

    public void SetGameFlow(TGameFlow flow)
    {
        throw new System.NotImplementedException();
    }

    public void PauseGame()
    {
        throw new System.NotImplementedException();
    }

    public void ResumeGame(bool playMusic = false)
    {
        throw new System.NotImplementedException();
    }

    public void PlayMusic()
    {
        throw new System.NotImplementedException();
    }

    public void AddStep(int step)
    {
        throw new System.NotImplementedException();
    }

    public void AddTimeBombCountDownStep(int step)
    {
        throw new System.NotImplementedException();
    }

    public void PlayAddStepAnim()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Plays the time bomb's explosion; returns its length in seconds.</summary>
    public float PlayTimeBombBombedAnimation()
    {
        throw new System.NotImplementedException();
    }

    public void PlayEndGameAnim(bool win)
    {
        throw new System.NotImplementedException();
    }

    public void HideUI(bool hide)
    {
        throw new System.NotImplementedException();
    }
}
