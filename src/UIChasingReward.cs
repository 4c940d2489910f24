/// <summary>
/// The window that gives the chasing event's reward.
/// </summary>
public class UIChasingReward : UIWindow
{
}
