/// <summary>
/// The HUD counters that reward sprites fly to.
/// </summary>
public enum HudFlyEffect
{
    Gold,
    Heart,
    PetPoint,
}
