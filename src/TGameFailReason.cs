/// <summary>
/// Why a level was lost.
/// </summary>
public enum TGameFailReason
{
    None,
    StepLimit,
    TimeBombIsBombed,
    StepLimitAndTimeBombIsBombed,
}
