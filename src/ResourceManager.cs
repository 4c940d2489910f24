/// <summary>
/// Loads the game's bundled resources by name.
/// </summary>
public class ResourceManager
{
    public static ResourceManager Singleton;

    /// <summary>The text of a bundled text file.</summary>
    public string LoadTextFile(string name)
    {
        throw new System.NotImplementedException();
    }
}
