/// <summary>
/// The level's bottom bar with the item buttons.
/// </summary>
public class UIGameBottom : UIWindow
{
    public void UpdateItemButtons()
    {
        throw new System.NotImplementedException();
    }
}
