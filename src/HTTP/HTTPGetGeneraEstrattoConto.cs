/*
 * Calls the GETGeneraEstrattoConto endpoint with NomeAs as a URL-encoded query value, then copies
 * Message, MessageToShow and Detail from the JSON reply into an EstrattoConto object.
 */
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.HTTP
{
    class HTTPGetGeneraEstrattoConto : HTTPBase<bool>
    {
        public EstrattoConto EstrattoContoResponse;
        public string NomeAs;

        public HTTPGetGeneraEstrattoConto()
        {

        }
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GETGeneraEstrattoConto + "?NomeAs=" + System.Web.HttpUtility.UrlEncode(NomeAs)
            };

            return URLRequest;

        }

        public override bool DecodeResponse(string Response)
        {
            // Returns true whenever parsing and mapping succeed; a missing key throws on ToString.
            JObject outParForm = JObject.Parse(Response);
            EstrattoContoResponse = new EstrattoConto();
            EstrattoContoResponse.Message = outParForm["Message"].ToString();
            EstrattoContoResponse.MessageToShow = outParForm["MessageToShow"].ToString();
            EstrattoContoResponse.Detail = outParForm["Detail"].ToString();

            return true;
        }
    }
}
