/// <summary>
/// The bottom bar of the riddle screen, with the dark overlay.
/// </summary>
public class UIRiddleBottom : UIWindow
{
    public void ShowDark(bool dark)
    {
        throw new System.NotImplementedException();
    }

    public void RefreshStar()
    {
        throw new System.NotImplementedException();
    }
}
