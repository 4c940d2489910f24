using System.Collections.Generic;

/// <summary>
/// The player's current mission: its text, progress, target, reward and where it leads.
/// Missions come from the "Missions" table in id order; the current one and its progress are kept in DB.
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

    /// <summary>What a mission counts.</summary>
    public enum MissionType
    {
        WinStage,
        Star,
        SpendCoins,
        Riddle,
        Challenge,
    }

    class Mission
    {
        public int id;
        public MissionType type;
        public int target;
        public GameRewards rewards;
        public MissionJumpTo jump;
        public string icon;
        public string title;
        public string content;
        public string discribe;
    }

    public static MissionManager Instance;

    List<Mission> m_missions = new List<Mission>();

    public MissionManager()
    {
        Instance = this;
        // Columns, tab-separated: id, type, target, reward, jump, icon, title, content, description.
        string text = ResourceManager.Singleton.LoadTextFile("Missions");
        foreach (string[] row in new ConfigOperator().ReadTextTable(text, new string[] { "\t" }))
        {
            m_missions.Add(new Mission
            {
                id = row[0].ToInt(),
                type = (MissionType)System.Enum.Parse(typeof(MissionType), row[1]),
                target = row[2].ToInt(),
                rewards = CapsConfig.TranslateStrToRewards(row[3]),
                jump = (MissionJumpTo)System.Enum.Parse(typeof(MissionJumpTo), row[4]),
                icon = row[5],
                title = row[6],
                content = row[7],
                discribe = row[8],
            });
        }
    }

    /// <summary>The first mission whose id is at least the saved one; null once all are done.</summary>
    Mission Current
    {
        get { return m_missions.Find(m => m.id >= DB.GetInt("MissionId")); }
    }

    public bool MissionAvailable()
    {
        return Current != null;
    }

    public int GetCurMissionID()
    {
        return Current.id;
    }

    public string GetCurMissionTitle()
    {
        return Current.title;
    }

    public string GetCurMissionContent()
    {
        return Current.content;
    }

    public string GetCurMissionDiscribe()
    {
        return Current.discribe;
    }

    public string GetCurMissionIconName()
    {
        return Current.icon;
    }

    public int GetCurMissionProgress()
    {
        return DB.GetInt("MissionProgress");
    }

    public int GetCurMissionTargetProgress()
    {
        return Current.target;
    }

    public GameRewards GetCurMissionReward()
    {
        return Current.rewards;
    }

    public bool CurrentIsRiddleMission()
    {
        return Current.type == MissionType.Riddle;
    }

    /// <summary>A stage jump leads to the player's newest stage.</summary>
    public MissionJumpTo GetCurMissionJumpTo(out int stage)
    {
        stage = LocalUser.Current.StageAvailableCount;
        return Current.jump;
    }

    /// <summary>Moves on to the mission after the current one, from no progress.</summary>
    public void StartNewMission()
    {
        ChangeMission(Current.id + 1);
    }

    public void ChangeMission(int missionId)
    {
        DB.SetInt("MissionId", missionId);
        DB.SetInt("MissionProgress", 0);
    }

    /// <summary>
    /// Counts work of one kind (stages won, stars earned, coins spent, riddle levels passed,
    /// challenges played) towards the current mission, up to its target.
    /// </summary>
    public void AddProgress(MissionType type, int count)
    {
        Mission mission = Current;
        if (mission != null && mission.type == type)
        {
            DB.SetInt("MissionProgress", System.Math.Min(mission.target, GetCurMissionProgress() + count));
        }
    }
}
