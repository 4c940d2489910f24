using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Reads the game's text tables. The keyed values come from the table "Config": a row's first column
/// is its key, the second its value.
/// </summary>
public class ConfigOperator
{
    /// <summary>The table's rows, each split into columns on the separators; blank and "//" lines are skipped.</summary>
    public List<string[]> ReadTextTable(string text, string[] separators)
    {
        List<string[]> rows = new List<string[]>();
        using (StringReader reader = new StringReader(text))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] columns = line.Trim().Split(separators, StringSplitOptions.RemoveEmptyEntries);
                if (columns.Length > 0 && !columns[0].StartsWith("//"))
                {
                    rows.Add(columns);
                }
            }
        }
        return rows;
    }

    /// <summary>The rows of "Config" whose key is the given one.</summary>
    public IEnumerable<string[]> GetRows(string key)
    {
        return ReadTextTable(ResourceManager.Singleton.LoadTextFile("Config"), new[] { "\t", " " }).Where(r => r[0] == key);
    }

    /// <summary>The value of key in "Config"; empty when it is missing.</summary>
    public string GetStringValue(string key)
    {
        string[] row = GetRows(key).FirstOrDefault();
        return row != null && row.Length > 1 ? row[1] : string.Empty;
    }

    public int GetIntValue(string key)
    {
        return GetStringValue(key).ToInt();
    }
}
