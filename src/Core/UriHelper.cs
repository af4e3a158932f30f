using System.Web;

namespace com.albedex.velmevex.Core
{
    public static class UriHelper
    {
        /// <summary>The query parameters of the URI, by name, decoded.</summary>
        public static Dictionary<string, string> DecodeQueryParameters(Uri uri)
        {
            var query = HttpUtility.ParseQueryString(uri.Query);
            return query.AllKeys.Where(k => k != null).ToDictionary(k => k, k => query[k]);
        }
    }
}
