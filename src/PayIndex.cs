/// <summary>
/// The store's product slots; a slot's number is its pay index in the catalogue.
/// </summary>
public enum PayIndex
{
}
