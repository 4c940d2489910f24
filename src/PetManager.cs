/// <summary>
/// The player's pet and its pet points.
/// </summary>
public class PetManager
{
    public static PetManager Singleton;

    public void AddPetPoint(int points)
    {
        throw new System.NotImplementedException();
    }
}
