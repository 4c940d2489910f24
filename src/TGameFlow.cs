/// <summary>
/// The phase of a level.
/// </summary>
public enum TGameFlow
{
    EGameState_Playing,
    EGameState_End,
}
