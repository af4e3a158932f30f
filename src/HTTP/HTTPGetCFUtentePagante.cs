/*
 * Requests, with a GET, the tax codes of the user and of the payer and copies them into a new
 * CFUtentePagante. Each successful decode replaces UtentePaganteResponse.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class CFUtentePagante
    {
        public string CFUtente { get; set; }
        public string CFPagante { get; set; }
        public string MessageToShow { get; set; }
    }

    internal class HTTPGetCFUtentePagante : HTTPBase<bool>
    {
        public CFUtentePagante UtentePaganteResponse;

        public HTTPGetCFUtentePagante() : base()
        {
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest req = new URLRequest();
            req.ShowLoader = false;
            req.URL = EndPointManager.URLGetInstance().GetCFUtentePagante;
            return req;
        }

        public override bool DecodeResponse(string Response)
        {
            JObject resp = JObject.Parse(Response);
            UtentePaganteResponse = new CFUtentePagante();
            UtentePaganteResponse.CFUtente = resp["CFUtente"].ToString();
            UtentePaganteResponse.CFPagante = resp["CFPagante"].ToString();
            // MessageToShow is optional and becomes an empty string when absent. A missing
            // CFUtente or CFPagante throws, and the exception ends in Execute's OnError path.
            UtentePaganteResponse.MessageToShow = resp["MessageToShow"] == null ? "" : resp["MessageToShow"].ToString();
            return true;
        }
    }
}
