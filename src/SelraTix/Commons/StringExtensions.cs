/*
 * Extension helpers that treat null and empty strings alike, so callers need no separate null
 * check.
 */
namespace SelraTix.Commons
{
    /// <summary>
    /// Null-or-empty checks.
    /// </summary>
    public static class StringExtensions
    {
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
