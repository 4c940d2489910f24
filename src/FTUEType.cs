/// <summary>
/// The kinds of tutorial step.
/// </summary>
public enum FTUEType
{
    FTUE_Board,
}
