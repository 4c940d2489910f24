/// <summary>
/// The answer of a cloud call.
/// </summary>
public class CloudResult
{
    public bool ResponseSuccess;
}
