/*
 * Asks the TMAN plug-in endpoint about cID and turns the boolean result field into IsSupport. The
 * URL starts with APPWorkSpace.TMANBaseURL, which HTTPGetUserConfig.DecodeResponse fills from the
 * UrlTman field of its reply.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetTMANVelmevex : HTTPBase<bool>
    {
        public string cID { get; set; }

        public bool IsSupport { get; set; }

        public override bool DecodeResponse(string Response)
        {
            JObject JRoot = JObject.Parse(Response);

            if ((bool)JRoot["result"] == true)
            {
                IsSupport = true;
            }
            else
            {
                IsSupport = false;
            }

            return true;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = APPWorkSpace.TMANBaseURL + $"/_PlugIns/GetTMANVelmevex?cID={cID}",
            };

            return URLRequest;
        }
    }
}
