/// <summary>
/// The player's pet and its pet points.
/// </summary>
public class PetManager
{
    public static PetManager Singleton;

    public PetManager()
    {
        Singleton = this;
    }

    /// <summary>Adds (or, when negative, takes) pet points; they are saved in LocalUser.</summary>
    public void AddPetPoint(int points)
    {
        LocalUser.Current.PetPoint += points;
    }
}
