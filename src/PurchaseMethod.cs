/// <summary>
/// The ways a product can be paid for; None takes the store's default.
/// </summary>
public enum PurchaseMethod
{
    None,
}
