/// <summary>
/// Which store a purchase goes to first when a build has more than one.
/// </summary>
public enum PayPriority
{
}
