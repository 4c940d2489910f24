using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A stage's data: step limit, star scores, collect targets and time bomb. The stage table
/// (Resources/StageTable) has a row per stage: steps, three star scores, colour:count targets and the
/// moves before the time bomb goes off (0 for none); stages past the last row repeat the rows.
/// </summary>
public class StageData
{
    /// <summary>How many piece colours the board has: TBlockColor 1 to 6.</summary>
    public const int ColorCount = 6;

    public int StepLimit;
    public int[] StarScore;
    public int[] CollectCount;
    public TBlockColor[] CollectColors;
    /// <summary>Moves before the time bomb goes off; 0 when the stage has none.</summary>
    public int TimeBombStep;

    public static StageData CreateStageData()
    {
        return new StageData();
    }

    /// <summary>Loads the row of GlobalVars.CurStageNum; with no stage chosen yet (0), of the player's newest.</summary>
    public void LoadCurrentStage()
    {
        List<string[]> rows = new ConfigOperator().ReadTextTable(ResourceManager.Singleton.LoadTextFile("StageTable"), new[] { "\t" });
        int stage = GlobalVars.CurStageNum > 0 ? GlobalVars.CurStageNum : LocalUser.Current.StageAvailableCount;
        string[] row = rows[(stage - 1) % rows.Count];
        StepLimit = int.Parse(row[1]);
        StarScore = new[] { int.Parse(row[2]), int.Parse(row[3]), int.Parse(row[4]) };
        string[][] targets = row[5].Split(';').Select(t => t.Split(':')).ToArray();
        CollectColors = targets.Select(t => (TBlockColor)int.Parse(t[0])).ToArray();
        CollectCount = targets.Select(t => int.Parse(t[1])).ToArray();
        TimeBombStep = int.Parse(row[6]);
    }

    /// <summary>A copy to play with: the steps and bomb moves left, and nothing collected yet.</summary>
    public StageData CreatePlayingData()
    {
        StageData data = (StageData)MemberwiseClone();
        data.CollectCount = new int[CollectCount.Length];
        return data;
    }
}
