/// <summary>
/// The steps of the starter guide.
/// </summary>
public enum StarterStep
{
    SawMap,
}
