/// <summary>
/// The achievements and their rewards.
/// </summary>
public class ArchivementManager
{
    public static ArchivementManager Instance;

    public int CanGetRewardAchivementCount;

    public void RefreshArchivement()
    {
        throw new System.NotImplementedException();
    }
}
