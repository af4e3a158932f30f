/*
 * Asks the server whether a section is enabled. Prepare returns a request to the configured
 * endpoint with no parameters and no loader, and DecodeResponse fills ItemResponse with the
 * Abilitato flag and Message.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetSezione730 : HTTPBase<bool>
    {
        public GetSezione730Response ItemResponse { get; set; }
        public override bool DecodeResponse(string Response)
        {
            // ItemResponse is replaced on every call, so an empty body leaves a fresh object with
            // Abilitato false and Message null, and the method still reports true.
            ItemResponse = new GetSezione730Response();
            if (!string.IsNullOrEmpty(Response))
            {
                JObject JRoot = JObject.Parse(Response);

                ItemResponse.Abilitato = (bool)JRoot["Abilitato"];

                ItemResponse.Message = JRoot["Message"].ToString();
            }
            return true;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetSezione730
            };

            return URLRequest;
        }
    }

    public class GetSezione730Response
    {
        public bool Abilitato { get; set; }
        public string Message { get; set; }
    }
}
