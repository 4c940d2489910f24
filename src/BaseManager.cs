/// <summary>
/// The base of the game's feature managers (gift bags, piggy bank, festivals, collection, chasing); Reload rebuilds a manager from its saved state.
/// </summary>
public class BaseManager
{
    public BaseManager()
    {
    }

    public virtual void Reload()
    {
        throw new System.NotImplementedException();
    }
}
