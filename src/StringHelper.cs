using System;
using System.Linq;

/// <summary>
/// Text helpers: countdowns, Chinese numbers, int arrays as text.
/// </summary>
public static class StringHelper
{
    /// <summary>The time as hh:mm:ss, the hours counted in full (for example "27:05:09"); "-" before a negative time.</summary>
    public static string GetTimeCountDownString(TimeSpan time)
    {
        TimeSpan t = time.Duration();
        return string.Format("{0}{1:D2}:{2:D2}:{3:D2}", time < TimeSpan.Zero ? "-" : "", (int)t.TotalHours, t.Minutes, t.Seconds);
    }

    public static string GetTimeCountDownString(int seconds)
    {
        return GetTimeCountDownString(TimeSpan.FromSeconds(seconds));
    }

    /// <summary>The number in Chinese numerals (1 to 99) when the game is in Chinese, else in digits.</summary>
    public static string GetChineseNumber(int number)
    {
        if (GameEnviroment.Instance.CurLanguage != Language.Chinese || number < 1 || number > 99)
        {
            return number.ToString();
        }
        const string digits = "零一二三四五六七八九";
        string tens = number < 10 ? "" : (number < 20 ? "" : digits[number / 10].ToString()) + "十";
        return tens + (number % 10 == 0 ? "" : digits[number % 10].ToString());
    }

    /// <summary>Comma-separated numbers as an array of the given length (missing ones are 0).</summary>
    public static int[] TransStringToIntArray(string text, int length)
    {
        int[] values = new int[length];
        string[] parts = (text ?? "").Split(',');
        for (int i = 0; i < length && i < parts.Length; i++)
        {
            values[i] = parts[i].ToInt();
        }
        return values;
    }

    public static string TransArrayIntToString(int[] values)
    {
        return string.Join(",", values.Select(v => v.ToString()));
    }
}
