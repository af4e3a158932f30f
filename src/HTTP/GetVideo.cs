/*
 * Requests the tutorial videos for one section with a GET whose query string carries Sezione, then
 * reads the VideoVelmeVex array of the response object into a list of VideoTutorial. Execute calls
 * Prepare before the request and DecodeResponse only after a successful one.
 */
using com.albedex.velmevex.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;


namespace com.albedex.velmevex.HTTP
{
    public class GetVideo : HTTPBase<bool>
    {
        public List<VideoTutorial> VideoVelmeVex { get; set; }
        public string Sezione { get; set; }

        public override bool DecodeResponse(string Response)
        {
            JObject resp = JObject.Parse(Response);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
            // The list is read from the VideoVelmeVex property; if that property is missing, the
            // indexer gives null and ToString throws.
            this.VideoVelmeVex = JsonConvert.DeserializeObject<List<VideoTutorial>>(resp["VideoVelmeVex"].ToString(), settings);
            return true;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest req = new URLRequest();
            req.ShowLoader = false;
            req.Method = RestServiceRequestMethod.Get;
            // Sezione is concatenated as it is, without URL encoding, and a null Sezione leaves
            // the query ending in an empty sezione= value.
            req.URL = Core.EndPointManager.URLGetInstance().GetVideo + "?sezione=" + Sezione;
            return req;
        }
    }
}
