/// <summary>
/// What makes the player's hard score change.
/// </summary>
public enum HardScores
{
    NoMoreMove,
    LightUser,
}
