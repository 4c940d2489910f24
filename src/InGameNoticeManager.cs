/// <summary>
/// Short notices shown over the game.
/// </summary>
public class InGameNoticeManager
{
    public static InGameNoticeManager Instance;

    public void AddNotice(string text, float time = 0f)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>The notice that collection pieces were gathered.</summary>
    public void AddCollect()
    {
        throw new System.NotImplementedException();
    }
}
