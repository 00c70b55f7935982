using System.Security.Cryptography;
using System.Text;

namespace Helpers
{
    public static class HashUtil
    {
        /// <summary>
        /// The MD5 hash of the UTF-8 text as 32 lower-case hex digits.
        /// </summary>
        public static string GetMd5Hash(MD5 md5Hash, string input)
        {
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            var builder = new StringBuilder();
            foreach (byte b in data)
                builder.Append(b.ToString("x2"));
            return builder.ToString();
        }
    }
}
