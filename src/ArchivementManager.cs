using System.Linq;

/// <summary>
/// The achievements, rows "Archivement id stat target rewards" of "Config" (stat Stage: stages
/// finished, Star: stars earned), and how many are reached and not yet rewarded (DB
/// "ArchivementGot_" and the id is 1 once rewarded).
/// </summary>
public class ArchivementManager
{
    public static ArchivementManager Instance;

    public int CanGetRewardAchivementCount;

    public ArchivementManager()
    {
        Instance = this;
        RefreshArchivement();
    }

    public void RefreshArchivement()
    {
        CanGetRewardAchivementCount = new ConfigOperator().GetRows("Archivement")
            .Count(r => (r[2] == "Star" ? LocalUser.Current.TotalStar : LocalUser.Current.FinishedStageCount) >= r[3].ToInt()
                && DB.GetInt("ArchivementGot_" + r[1]) == 0);
    }
}
