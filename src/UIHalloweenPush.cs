/// <summary>
/// The login pop-up that announces the Halloween festival.
/// </summary>
public class UIHalloweenPush : UIFestivalPush
{
}
