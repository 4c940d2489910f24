/// <summary>
/// Which stage files the game loads.
/// </summary>
public enum EditStageLoadMode
{
    Normal,
    TestB,
}
