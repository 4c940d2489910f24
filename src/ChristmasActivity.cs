/// <summary>
/// The Christmas festival event.
/// </summary>
public class ChristmasActivity : FestivalActivity
{
    public ChristmasActivity()
    {
        throw new System.NotImplementedException();
    }
}
