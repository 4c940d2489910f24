/// <summary>
/// The slots (0 to 9) of the map's pop-up queue.
/// </summary>
public enum Map_Task
{
    Collection = 5,
}
