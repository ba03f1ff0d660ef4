/*
 * String helpers that treat null or whitespace-only text as absent and compare text ignoring case.
 */
namespace Decked.Lib.Misc;

public static class StringExtensions
{
    public static bool IsNotNull(this string s)
    {
        return !string.IsNullOrWhiteSpace(s);
    }
    /// <summary>
    /// Blank inputs never match, not even each other; "Ace" matches "ace".
    /// </summary>
    public static bool Matches(this string s1, string s2)
    {
        return s1.IsNotNull() && s2.IsNotNull() && s1.ToLowerInvariant().Equals(s2.ToLowerInvariant());
    }
}
