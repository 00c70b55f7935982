/*
 * Fetches the body of a URL as text, with the URL trimmed first; one shared HttpClient serves
 * every call.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Helpers
{
    public static class HttpController
    {
        private static readonly HttpClient _client = new HttpClient();

        public static Task<string> HttpGet(string url)
        {
            return _client.GetStringAsync(url.Trim());
        }
    }
}
