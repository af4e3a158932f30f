/*
 * Calls the GetNuovaIscrizioneInterna endpoint and deserializes the reply into
 * GetNuovaIscrizioneInternaResponse. That type has the same Message, MessageToShow, Detail and
 * Successful shape used by Genera730.
 */
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetNuovaIscrizioneInterna : HTTPBase<bool>
    {
        public GetNuovaIscrizioneInternaResponse NuovaIscrizioneInternaResponse { get; set; }
        public override bool DecodeResponse(string Response)
        {
            // Keys such as successful or Successful both bind, because Newtonsoft matches property
            // names without regard to case.
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
            // Returns true in every case, so callers read Successful; an empty body leaves the
            // response null.
            NuovaIscrizioneInternaResponse = JsonConvert.DeserializeObject<GetNuovaIscrizioneInternaResponse>(Response, settings);
            return true;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetNuovaIscrizioneInterna,
            };

            return URLRequest;

        }
    }
    public class GetNuovaIscrizioneInternaResponse
    {
        public string Message { get; set; }
        public string MessageToShow { get; set; }
        public string Detail { get; set; }
        public bool Successful { get; set; }

    }
}
