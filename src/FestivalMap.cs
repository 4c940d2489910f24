/// <summary>
/// One row of a festival's map table.
/// </summary>
public class FestivalMap
{
    public FestivalMap(int col0, int col1)
    {
        throw new System.NotImplementedException();
    }
}
