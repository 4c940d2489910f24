/// <summary>
/// The timed stage event: Active while it runs.
/// </summary>
public class TimeStageManager
{
    public static TimeStageManager Instance;

    public bool Active;

    public TimeStageManager()
    {
        Instance = this;
    }
}
