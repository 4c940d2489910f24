/// <summary>
/// The bag: the player's items and their counts.
/// </summary>
public class UIBaggage : UIWindow
{
}
