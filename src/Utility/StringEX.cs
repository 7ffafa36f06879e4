/*
 * Extension forms of the string null-or-empty and null-or-whitespace checks, with negated
 * versions; being extensions, they can be called on a null string.
 */
namespace Utility
{
    public static class StringEX
    {
        public static bool IsNullOrEmpty(this string str) => string.IsNullOrEmpty(str);

        public static bool IsNullOrWhiteSpace(this string str) => string.IsNullOrWhiteSpace(str);

        public static bool NotNullOrWhiteSpace(this string str) => !string.IsNullOrWhiteSpace(str);

        public static bool NotNullOrEmpty(this string str) => !string.IsNullOrEmpty(str);
    }
}
