/// <summary>
/// The Halloween festival's map.
/// </summary>
public class UIHalloweenMap : UIFestivalMap
{
}
