using UnityEngine;

/// <summary>
/// Loads the game's bundled resources by name.
/// </summary>
public class ResourceManager
{
    public static ResourceManager Singleton;

    public ResourceManager()
    {
        Singleton = this;
    }

    /// <summary>The text of a bundled text file; empty when there is none.</summary>
    public string LoadTextFile(string name)
    {
        TextAsset asset = Resources.Load(name) as TextAsset;
        return asset == null ? string.Empty : asset.text;
    }
}
