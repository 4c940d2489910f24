/// <summary>
/// The chasing event's window: the chest, the key and the time left.
/// </summary>
public class UIChasingInfo : UIWindow
{
}
