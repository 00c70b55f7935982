using System;

namespace Helpers
{
    public static class ParserToNullableValue
    {
        /// <summary>
        /// The value of the text, or null when the text is empty or not of that type.
        /// </summary>
        public static T? GetValueOrNull<T>(this string text) where T : struct
        {
            try
            {
                return string.IsNullOrEmpty(text) ? (T?)null : (T)Convert.ChangeType(text, typeof(T));
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
