/// <summary>
/// The kinds of reward that a reward string or table holds.
/// </summary>
public enum GameRewardType
{
    Gold,
    PetPoint,
    Item,
    Gift,
}
