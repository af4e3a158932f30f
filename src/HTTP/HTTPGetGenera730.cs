/*
 * Calls the GETGenera730 endpoint and copies the reply's Message, MessageToShow, Detail and
 * Successful fields into a Genera730 object. The request class is internal to the assembly, while
 * its result type is public.
 */
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.HTTP
{
    class HTTPGetGenera730 : HTTPBase<bool>
    {
        public Genera730 Genera730Response;

        public HTTPGetGenera730()
        {

        }
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GETGenera730,
            };

            return URLRequest;

        }

        /// <summary>
        /// Returns true in every case; the outcome of the operation is carried by
        /// Genera730Response.Successful instead.
        /// </summary>
        public override bool DecodeResponse(string Response)
        {
            // No field is checked for presence: a missing key throws on ToString, a JSON null
            // string becomes "", and a missing or null Successful throws on the bool cast.
            JObject outParForm = JObject.Parse(Response);
            Genera730Response = new Genera730();
            Genera730Response.Message = outParForm["Message"].ToString();
            Genera730Response.MessageToShow = outParForm["MessageToShow"].ToString();
            Genera730Response.Detail = outParForm["Detail"].ToString();
            Genera730Response.Successful = (bool)outParForm["Successful"];
            return true;
        }
    }

    public class Genera730
    {
        public string Message { get; set; }
        public string MessageToShow { get; set; }
        public string Detail { get; set; }
        public bool Successful { get; set; }
    }

}
