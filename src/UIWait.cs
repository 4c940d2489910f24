/// <summary>
/// The wait shown during a purchase or restore.
/// </summary>
public class UIWait : UIWindow
{
    public void StartWait(float timeout, string text)
    {
        throw new System.NotImplementedException();
    }

    public void EndWait()
    {
        throw new System.NotImplementedException();
    }
}
