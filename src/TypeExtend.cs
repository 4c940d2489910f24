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

    /// <summary>An enum's number, a number as an int, or text read as above.</summary>
    public static int ToInt(this object value)
    {
        return value is string ? ((string)value).ToInt() : Convert.ToInt32(value, CultureInfo.InvariantCulture);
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
