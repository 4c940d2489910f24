/// <summary>
/// The state of the store's start-up.
/// </summary>
public enum PayImplementState
{
    Initing,
    InitSuccess,
    InitFailue,
}
