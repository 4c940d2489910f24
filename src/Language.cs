/// <summary>
/// The languages that the game's texts come in.
/// </summary>
public enum Language
{
    English,
    Chinese,
}
