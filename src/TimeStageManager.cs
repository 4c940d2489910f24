/// <summary>
/// The timed stage event.
/// </summary>
public class TimeStageManager
{
    public static TimeStageManager Instance;

    public bool Active;
}
