/*
 * Calls the GETGeneraWelfare endpoint for the range from Dal to Al, then maps the reply's Message,
 * MessageToShow, Detail and Successful into GeneraWelfare. GeneraWelfare has the same shape as
 * Genera730.
 */
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.HTTP
{
    class HTTPGetGeneraWelfare : HTTPBase<bool>
    {
        public GeneraWelfare GeneraWelfareResponse;
      
        /// <summary>
        /// Dal and Al are joined into the query as they are, with no encoding or date formatting,
        /// so callers must supply them already in the text form the server expects.
        /// </summary>
        public string Dal;
        public string Al;

        public HTTPGetGeneraWelfare()
        {

        }
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GETGeneraWelfare + "?dal=" + Dal + "&al=" + Al,
            };

            return URLRequest;

        }

        /// <summary>
        /// Returns true in every case; Successful on the result carries the outcome, and any
        /// missing field throws during mapping.
        /// </summary>
        public override bool DecodeResponse(string Response)
        {
            JObject outParForm = JObject.Parse(Response);   
            GeneraWelfareResponse = new GeneraWelfare();
            GeneraWelfareResponse.Message = outParForm["Message"].ToString();
            GeneraWelfareResponse.MessageToShow = outParForm["MessageToShow"].ToString();
            GeneraWelfareResponse.Detail = outParForm["Detail"].ToString();
            GeneraWelfareResponse.Successful = (bool)outParForm["Successful"];
            return true;
        }
    }

    public class GeneraWelfare
    {
        public string Message { get; set; }
        public string MessageToShow { get; set; }
        public string Detail { get; set; }
        public bool Successful { get; set; }
    }

}
