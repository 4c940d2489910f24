/// <summary>
/// How a stage is made, for the A/B test (GlobalVars.ABTest).
/// </summary>
public enum StageCreateType
{
    Default,
    AddRainbow,
}
