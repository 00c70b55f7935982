using System;

namespace Helpers
{
    public static class EnumTools
    {
        /// <summary>
        /// The member of that name or number; anything else throws.
        /// </summary>
        public static T ParseEnum<T>(this string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }

        public static T ParseEnum<T>(this int value)
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// The member of that name or number, or the value -1 when the text is none.
        /// </summary>
        public static T TryParseEnum<T>(this string value)
        {
            try
            {
                return (T)Enum.Parse(typeof(T), value);
            }
            catch (Exception e) when (e is ArgumentException || e is OverflowException)
            {
                return (T)Enum.ToObject(typeof(T), -1);
            }
        }
    }
}
