/// <summary>
/// One step of the first-time tutorial.
/// </summary>
public class FTUEItem
{
    public FTUEType ftueType;
}
