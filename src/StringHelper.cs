using System;

/// <summary>
/// Text helpers: countdowns, Chinese numbers, int arrays as text.
/// </summary>
public static class StringHelper
{
    public static string GetTimeCountDownString(TimeSpan time)
    {
        throw new System.NotImplementedException();
    }

    public static string GetTimeCountDownString(int seconds)
    {
        throw new System.NotImplementedException();
    }

    public static string GetChineseNumber(int number)
    {
        throw new System.NotImplementedException();
    }

    public static int[] TransStringToIntArray(string text, int length)
    {
        throw new System.NotImplementedException();
    }

    public static string TransArrayIntToString(int[] values)
    {
        throw new System.NotImplementedException();
    }
}
