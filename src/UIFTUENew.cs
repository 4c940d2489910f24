/// <summary>
/// The first-time tutorial on the map.
/// </summary>
public class UIFTUENew : UIWindow
{
    public void EndFTUE()
    {
        throw new System.NotImplementedException();
    }
}
