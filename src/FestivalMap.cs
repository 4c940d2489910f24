/// <summary>
/// One row of a festival's map table: a page of the festival map, from its first to its last stage.
/// </summary>
public class FestivalMap
{
    public int firstStage;
    public int lastStage;

    public FestivalMap(int col0, int col1)
    {
        firstStage = col0;
        lastStage = col1;
    }
}
