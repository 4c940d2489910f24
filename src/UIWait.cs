/// <summary>
/// The wait shown during a purchase or restore; it goes by itself once its time is out.
/// </summary>
public class UIWait : UIWindow
{
    float m_endTime;

    public void StartWait(float timeout, string text)
    {
        GetChildComponent<UILabel>("WaitLabel").text = text;
        m_endTime = Timer.GetSysTimeSinceStartUp() + timeout;
        ShowWindow();
    }

    public void EndWait()
    {
        HideWindow();
    }

    public override void OnUpdate()
    {
        if (Timer.GetSysTimeSinceStartUp() >= m_endTime)
        {
            EndWait();
        }
    }
}
