/// <summary>
/// The colours of the board's pieces; the tables give them by number.
/// </summary>
public enum TBlockColor
{
}
