using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The switches and numbers that the server sends, as the table "ServerFlag" ("name value" rows).
/// </summary>
public class ServerFlag
{
    public static ServerFlag Instance;

    Dictionary<string, int> m_flags;

    public ServerFlag()
    {
        Instance = this;
        m_flags = new ConfigOperator().ReadTextTable(ResourceManager.Singleton.LoadTextFile("ServerFlag"), new[] { "\t", " " })
            .ToDictionary(r => r[0], r => r[1].ToInt());
    }

    /// <summary>The flag's value; 0 when the server sent none.</summary>
    public int GetIntFlag(string name)
    {
        int value;
        return m_flags.TryGetValue(name, out value) ? value : 0;
    }
}
