/// <summary>
/// The values of GlobalVars.NeedPlayArearTip (an int, also saved): 1 when the area tip is due (MapUI), TipRunning while it shows.
/// </summary>
public static class TipOrTargetState
{
    public const int TipRunning = 2;
}
