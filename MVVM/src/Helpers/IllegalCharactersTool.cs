using System.IO;

namespace Helpers
{
    public static class IllegalCharactersTool
    {
        /// <summary>
        /// Replaces each character that a file name may not hold.
        /// </summary>
        public static string ReplaceIllegalCharacter(string text, string replacement)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                text = text.Replace(c.ToString(), replacement);
            return text;
        }
    }
}
