using System;
using System.Globalization;

/// <summary>
/// Conversions that the game calls on strings; text that is not a number reads as 0.
/// </summary>
public static class TypeExtend
{
    public static int ToInt(this string value)
    {
        int result;
        return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
    }

    public static long ToInt64(this string value)
    {
        long result;
        return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
    }

    public static float ToFloat(this string value)
    {
        float result;
        return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
    }
}
