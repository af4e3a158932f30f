/*
 * Describes an HTTP request: its URL, Get or Post method, and loader visibility.
 */
namespace com.albedex.velmevex.HTTP
{
    public interface IHTTPRequest
    {
        bool ShowLoader { get; set; }

        string URL { get; set; }
        RestServiceRequestMethod Method { get; set; }
    }
}
