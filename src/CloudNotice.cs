/// <summary>
/// A notice that the server sends to every player.
/// </summary>
public class CloudNotice
{
    public bool IsRead;
    /// <summary>The notice's text.</summary>
    public string Content;
}
