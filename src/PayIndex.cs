/// <summary>
/// The store's product slots; a slot's number is its pay index in the catalogue (Resources/PaymentItems).
/// </summary>
public enum PayIndex
{
    Subscribe = 22,
}
