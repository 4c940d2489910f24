/// <summary>
/// The story pop-up with the new map area's text.
/// </summary>
public class UIStory : UIWindow
{
    public void ShowAreaText(bool birdFly)
    {
        throw new System.NotImplementedException();
    }
}
