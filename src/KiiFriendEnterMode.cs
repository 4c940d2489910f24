/// <summary>
/// How a friend came into the friend list.
/// </summary>
public enum KiiFriendEnterMode
{
}
