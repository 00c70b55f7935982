using System.Collections.Generic;

namespace Helpers
{
    public static class RomanNumerals
    {
        private static readonly Dictionary<char, int> Values = new Dictionary<char, int>
        {
            { 'I', 1 }, { 'V', 5 }, { 'X', 10 }, { 'L', 50 }, { 'C', 100 }, { 'D', 500 }, { 'M', 1000 }
        };

        /// <summary>
        /// The number a Roman numeral stands for ("IV" is 4, "XII" is 12); a smaller digit before a
        /// larger one is taken away.
        /// </summary>
        public static int RomanToInteger(string roman)
        {
            int result = 0;
            string text = roman.Trim().ToUpper();
            for (int i = 0; i < text.Length; i++)
            {
                int value = Values[text[i]];
                if (i + 1 < text.Length && Values[text[i + 1]] > value)
                    result -= value;
                else
                    result += value;
            }
            return result;
        }
    }
}
