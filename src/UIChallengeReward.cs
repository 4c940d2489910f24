/// <summary>
/// The window that gives a finished challenge's reward.
/// </summary>
public class UIChallengeReward : UIWindow
{
}
