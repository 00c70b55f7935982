/*
 * Holds a shared pattern that matches text made only of the digits 0-9, such as "123"; an empty
 * string matches too.
 */
using System.Text.RegularExpressions;

namespace Helpers
{
    public static class RegexUtil
    {
        public static readonly Regex regexNumbers = new Regex("^[0-9]*$");
    }
}
