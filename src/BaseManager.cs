/// <summary>
/// The base of the game's feature managers (gift bags, piggy bank, festivals, collection, chasing); Reload rebuilds a manager from its saved state.
/// </summary>
public abstract class BaseManager
{
    public abstract void Reload();
}
