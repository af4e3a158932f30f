/*
 * Posts a cancellation for one day. Prepare sends Giorno, Causale and a fixed Servizio of 1 as
 * form fields. DecodeResponse returns the server's Successful flag and keeps MessageToShow for
 * display.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPPostDisdetta : HTTPBase<bool>
    {
        public System.DateTime Day { get; set; }

        public CancellationPurposes Purpose { get; set; }

        public string MessageToShow { get; set; }
        public override IHTTPRequest Prepare()
        {
            // Giorno is year/month/day with zero padding. The / in the format is the culture's
            // date separator, and the invariant culture keeps it a slash whatever the device
            // settings. Causale is the enum member name, not its number.
            URLRequest URLRequest = new URLRequest()
            {
                Method = RestServiceRequestMethod.Post,
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().PostDisdetta,
                Parameters =
                {
                    { "Giorno", Day.ToString("yyyy/MM/dd",DateUtilities.InvariantCultureWithIso8601) },
                    { "Causale", Purpose.ToString() },
                    { "Servizio", "1" }
                }
            };

            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            if(!string.IsNullOrEmpty(Response))
            {
                JObject JRoot = JObject.Parse(Response);

                bool result = (bool)JRoot["Successful"];

                MessageToShow = (string)JRoot["MessageToShow"];

                return result;
            }
            // An empty body counts as failure and leaves MessageToShow as it was.
            return false;
        }
    }
}
