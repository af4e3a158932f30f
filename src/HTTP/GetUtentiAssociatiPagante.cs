/*
 * Fetches, with a GET and no loader, the users associated with the payer and deserializes the JSON
 * array into GetUtentiAssociatiPaganteResponse items held in UtentiAssociatiPaganteResponse.
 * HTTPBase.Execute calls Prepare before sending and DecodeResponse only on a successful response.
 */
using System.Collections.Generic;
using com.albedex.daylunch.Core;
using com.albedex.velmevex.Core;
using Newtonsoft.Json;

namespace com.albedex.velmevex.HTTP
{
    public class GetUtentiAssociatiPagante : HTTPBase<bool>
    {
        public List<GetUtentiAssociatiPaganteResponse> UtentiAssociatiPaganteResponse { set; get; }
        public override bool DecodeResponse(string Response)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
            // The camel-case resolver shapes names on output, but Newtonsoft matches names
            // case-insensitively when reading, so PascalCase keys still fill these properties.
            // Decoding always returns true; malformed JSON throws, and Execute turns that into
            // OnError.
            this.UtentiAssociatiPaganteResponse = JsonConvert.DeserializeObject<List<GetUtentiAssociatiPaganteResponse>>(Response, settings);
            return true;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest req = new URLRequest();
            req.ShowLoader = false;
            req.Method = RestServiceRequestMethod.Get;
            req.URL = EndPointManager.URLGetInstance().GetUtentiAssociatiPaganteDelegato;
            return req;
        }
    }
    public class GetUtentiAssociatiPaganteResponse
    {
        public bool Checked { get; set; }
        public string CodiceUtente { get; set; }
        public string NomeCompletoUtente { get; set; }
        public string Bearer { get; set; }
        public bool Delegato { get; set; }
    }
}
