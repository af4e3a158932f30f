/*
 * Loads the municipalities of the province in codeProv with a GET and turns each property value of
 * the returned JSON object into a Comune.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Core;
using System.Collections.Generic;

namespace com.albedex.velmevex.HTTP
{
    public class Comune
    {
        public string Code { get; set; }
    }

    public class HTTPGetComuni : HTTPBase<bool>
    {
        public List<Comune> Comuni { get; set; }
        public string codeProv { get; set; }

        public override bool DecodeResponse(string Response)
        {
            if (!string.IsNullOrEmpty(Response))
            {
                JObject resp = JObject.Parse(Response);
                // Replaced on every decode, so repeated calls do not accumulate entries.
                this.Comuni = new List<Comune>();
                // Only values are kept and keys are dropped: {"1":"A","2":"B"} gives two Comune
                // with Code A and B, in the order the properties appear.
                foreach (JProperty props1 in resp.Properties())
                {
                    Comune c = new Comune();
                    c.Code = resp[props1.Name].ToString();
                    Comuni.Add(c);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest req = new URLRequest();
            req.ShowLoader = false;
            req.URL = EndPointManager.URLGetInstance().GetComuni + "?Provincia=" + this.codeProv;
            return req;
        }
    }
}
