/// <summary>
/// The challenge map with its ranking.
/// </summary>
public class UIChallengeMap : UIWindow
{
    public void ShowGameEnd()
    {
        throw new System.NotImplementedException();
    }

    public void Refresh(bool moveToCurrent)
    {
        throw new System.NotImplementedException();
    }

    public void RefreshRank()
    {
        throw new System.NotImplementedException();
    }
}
