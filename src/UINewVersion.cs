/// <summary>
/// The pop-up that asks the player to update the game.
/// </summary>
public class UINewVersion : UIWindow
{
    public void SetNewVersion(int newVersion, int curVersion)
    {
        throw new System.NotImplementedException();
    }
}
