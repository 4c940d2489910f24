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

    /// <summary>Adds (or, when negative, takes) pet points: saved in DB "PetPoint" and shown by LocalUser.</summary>
    public void AddPetPoint(int points)
    {
        DB.SetInt("PetPoint", DB.GetInt("PetPoint") + points);
        LocalUser.Current.PetPoint += points;
    }
}
