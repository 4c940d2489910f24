/// <summary>
/// The switches and numbers that the server sends.
/// </summary>
public class ServerFlag
{
    public static ServerFlag Instance;

    public int GetIntFlag(string name)
    {
        throw new System.NotImplementedException();
    }
}
