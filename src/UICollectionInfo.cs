/// <summary>
/// The collection event's window: the pieces collected and the reward tiers.
/// </summary>
public class UICollectionInfo : UIWindow
{
}
