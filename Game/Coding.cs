/// <summary>
/// Numbers in base 62 with the digits 0-9, a-z, A-Z, as the battle recorder writes them. None of
/// these digits is one of the recorder's separators and markers (^ * &lt; _ @ # $ % &amp; ( ) ! ` | . &gt; : ? ] \),
/// and a negative number gets a leading '-'. To10Coding skips the '_' the recorder pads fixed
/// width fields with, so "1_" reads as 1.
/// </summary>
public class Coding
{
    private const string Digits = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

    public static string To62Coding(int v)
    {
        if (v == 0)
        {
            return "0";
        }
        long rest = v;
        bool negative = rest < 0;
        if (negative)
        {
            rest = -rest;
        }
        string s = string.Empty;
        while (rest > 0)
        {
            s = Digits[(int)(rest % 62)] + s;
            rest /= 62;
        }
        return negative ? "-" + s : s;
    }

    public static int To10Coding(string s)
    {
        int v = 0;
        bool negative = false;
        foreach (char c in s)
        {
            if (c == '_')
            {
                continue;
            }
            if (c == '-')
            {
                negative = true;
                continue;
            }
            v = v * 62 + Digits.IndexOf(c);
        }
        return negative ? -v : v;
    }
}
