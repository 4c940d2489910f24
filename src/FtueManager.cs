/// <summary>
/// The first-time tutorial: which step is running.
/// </summary>
public class FtueManager
{
    public static FtueManager Instance;

    public FTUEItem CurrentFtue;

    public bool HasFtue()
    {
        throw new System.NotImplementedException();
    }
}
