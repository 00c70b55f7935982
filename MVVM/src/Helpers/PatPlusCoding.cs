using System;
using System.Text;

namespace Helpers
{
    /// <summary>
    /// The older PATplus program stores logins and passwords as Base64 of their UTF-8 text.
    /// </summary>
    public static class PatPlusCoding
    {
        public static string Decode(string coded)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(coded ?? string.Empty));
        }
    }
}
