using System.Collections.Generic;

/// <summary>
/// Reads the game's text tables.
/// </summary>
public class ConfigOperator
{
    /// <summary>The table's rows, each split into columns on the separators.</summary>
    public List<string[]> ReadTextTable(string text, string[] separators)
    {
        throw new System.NotImplementedException();
    }

    public string GetStringValue(string key)
    {
        throw new System.NotImplementedException();
    }

    public int GetIntValue(string key)
    {
        throw new System.NotImplementedException();
    }
}
