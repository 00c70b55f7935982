using System.Text.RegularExpressions;

namespace Helpers.ExtensionMethod
{
    /// <summary>
    /// Makes text fit for a file name.
    /// </summary>
    public static class StringReplaceHelper
    {
        /// <summary>
        /// Keeps letters, digits, '-' and '_'.
        /// </summary>
        public static string RemoveSpecialCharacters(this string text)
        {
            return Regex.Replace(text, @"[^\w\-]", string.Empty);
        }

        /// <summary>
        /// A date and time as text with its separators turned into '_'.
        /// </summary>
        public static string RemoveSpecialCharactersInDate(this string date)
        {
            return Regex.Replace(date, @"[^\w]", "_");
        }
    }
}
