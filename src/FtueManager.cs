/// <summary>
/// The first-time tutorial: which step is running. Instance exists while a tutorial is set up.
/// </summary>
public class FtueManager
{
    public static FtueManager Instance;

    public FTUEItem CurrentFtue;

    public FtueManager()
    {
        Instance = this;
    }

    /// <summary>Whether a tutorial step is running.</summary>
    public bool HasFtue()
    {
        return CurrentFtue != null;
    }
}
