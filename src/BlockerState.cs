/// <summary>
/// The state of a map blocker between two areas.
/// </summary>
public enum BlockerState
{
    Lock,
    Available,
    Passed,
}
