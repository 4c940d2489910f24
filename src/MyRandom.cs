/// <summary>
/// The game's random numbers.
/// </summary>
public class MyRandom
{
    public int Next(int min, int max)
    {
        throw new System.NotImplementedException();
    }
}
