/// <summary>
/// The Christmas festival's map.
/// </summary>
public class UIChristmasMap : UIFestivalMap
{
}
