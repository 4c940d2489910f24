/// <summary>
/// What the player did towards a purchase, for the pay score.
/// </summary>
public enum PayScores
{
    OpenMall,
    WatchRewardedVideo,
    TryToBuy,
    Buy,
}
