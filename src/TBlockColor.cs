/// <summary>
/// The colours of the board's pieces; the tables give them by number.
/// </summary>
public enum TBlockColor
{
    None,
    Red,
    Yellow,
    Green,
    Blue,
    Purple,
    Orange,
}
