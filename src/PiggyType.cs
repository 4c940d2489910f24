/// <summary>
/// The piggy bank's tiers in the order they unlock: Null before the first, Finish after the last.
/// </summary>
public enum PiggyType
{
    Null,
    Free,
    Level1,
    Level2,
    Level3,
    Finish,
}
