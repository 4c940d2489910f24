/// <summary>
/// Small game helpers.
/// </summary>
public static class GameUitil
{
    public static string CollectColorToIcon(TBlockColor color, bool big)
    {
        throw new System.NotImplementedException();
    }
}
