/// <summary>
/// How much the player has paid, by tiers.
/// </summary>
public enum PayLevel
{
    NotPay,
    Non,
    Normal,
}
