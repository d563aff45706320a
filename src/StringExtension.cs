using UnityEngine;

public static class StringExtension
{
    /// <summary>
    /// A null separator splits on every whitespace character, so "a b\tc" becomes "abc".
    /// </summary>
    public static string RemoveWhitespace(this string str)
    {
        return string.Join("", str.Split(default(char[]), System.StringSplitOptions.RemoveEmptyEntries));
    }
}
