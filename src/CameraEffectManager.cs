/// <summary>
/// Camera effects: the blur behind pop-ups.
/// </summary>
public class CameraEffectManager
{
    public static CameraEffectManager Singleton;

    public void BlurGameArea(bool blur, bool immediately, bool uiOnly)
    {
        throw new System.NotImplementedException();
    }

    public void EndBlurRapid()
    {
        throw new System.NotImplementedException();
    }
}
