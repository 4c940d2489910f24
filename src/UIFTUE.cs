/// <summary>
/// The first-time tutorial's pointer and text in a level.
/// </summary>
public class UIFTUE : UIWindow
{
    public void EndFTUEStep()
    {
        throw new System.NotImplementedException();
    }
}
