using System;

/// <summary>
/// The game's random numbers.
/// </summary>
public class MyRandom
{
    static Random s_random;

    /// <summary>A number from min up to, not including, max.</summary>
    public int Next(int min, int max)
    {
        s_random = s_random ?? new Random();
        return s_random.Next(min, max);
    }
}
