/*
 * Sends a request, with no parameters, to whatever URL the caller puts in UrlLoginIdentita. Any
 * reply counts as success, because DecodeResponse ignores the body.
 */
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPLoginIdentitaDigitaliIscrizioniApp:HTTPBase<bool>
    {
        public string UrlLoginIdentita { get; set; }
        public override bool DecodeResponse(string Response)
        {
            return true;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest URL = new URLRequest()
            {
                ShowLoader = false,
                URL = UrlLoginIdentita
            };
            return URL;
        }
    }
}
