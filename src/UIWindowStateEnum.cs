/// <summary>
/// Whether a window is out or put away.
/// </summary>
public enum UIWindowStateEnum
{
    Hide,
    Show,
}
