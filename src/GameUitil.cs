/// <summary>
/// Small game helpers.
/// </summary>
public static class GameUitil
{
    /// <summary>The sprite of a collected colour's piece, for example "CollectRed" or "CollectRed_big".</summary>
    public static string CollectColorToIcon(TBlockColor color, bool big)
    {
        return "Collect" + color + (big ? "_big" : "");
    }
}
