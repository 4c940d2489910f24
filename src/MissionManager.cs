/// <summary>
/// The player's current mission: its text, progress, target, reward and where it leads.
/// </summary>
public class MissionManager
{
    /// <summary>Where the mission's "go" button leads.</summary>
    public enum MissionJumpTo
    {
        None,
        Challenge,
        UserInfo,
        Stage,
        Social,
    }

    public static MissionManager Instance;

    public bool MissionAvailable()
    {
        throw new System.NotImplementedException();
    }

    public int GetCurMissionID()
    {
        throw new System.NotImplementedException();
    }

    public string GetCurMissionTitle()
    {
        throw new System.NotImplementedException();
    }

    public string GetCurMissionContent()
    {
        throw new System.NotImplementedException();
    }

    public string GetCurMissionDiscribe()
    {
        throw new System.NotImplementedException();
    }

    public string GetCurMissionIconName()
    {
        throw new System.NotImplementedException();
    }

    public int GetCurMissionProgress()
    {
        throw new System.NotImplementedException();
    }

    public int GetCurMissionTargetProgress()
    {
        throw new System.NotImplementedException();
    }

    public GameRewards GetCurMissionReward()
    {
        throw new System.NotImplementedException();
    }

    public bool CurrentIsRiddleMission()
    {
        throw new System.NotImplementedException();
    }

    public MissionJumpTo GetCurMissionJumpTo(out int stage)
    {
        throw new System.NotImplementedException();
    }

    public void StartNewMission()
    {
        throw new System.NotImplementedException();
    }

    public void ChangeMission(int missionId)
    {
        throw new System.NotImplementedException();
    }
}
