/// <summary>
/// Checks a castle name before it is sent (InputUserNameController). A name is refused when it is
/// empty or holds one of the characters that the game packs its lists with (rank rows, mails,
/// town fields, Lua tables): ^ ; , ~ * / + { } = "
/// </summary>
public class WordsFilter
{
    private static readonly char[] msRefused = new char[] { '^', ';', ',', '~', '*', '/', '+', '{', '}', '=', '"' };

    /// <summary>
    /// True when the name may be used.
    /// </summary>
    public static bool CheckWords(string text)
    {
        if (string.IsNullOrEmpty(text.Trim()))
        {
            return false;
        }
        return text.IndexOfAny(msRefused) < 0;
    }
}
