/// <summary>
/// The store that a build is made for.
/// </summary>
public enum Channel
{
    GooglePlay,
    AppStore,
}
