/// <summary>
/// The login pop-up that announces the Christmas festival.
/// </summary>
public class UIChristmasPush : UIFestivalPush
{
}
