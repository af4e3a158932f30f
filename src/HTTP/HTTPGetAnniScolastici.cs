/*
 * Fetches the school years with a GET and appends one AnnoScolastico per element of the returned
 * JSON array, taking its name from NomeAs.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Core;
using System.Collections.Generic;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetAnniScolastici : HTTPBase<bool>
    {
        /// <summary>
        /// Created empty in the constructor and only ever appended to, so running Execute twice on
        /// the same instance lists every year twice.
        /// </summary>
        public List<AnnoScolastico> list;

        public HTTPGetAnniScolastici() : base()
        {
            list = new List<AnnoScolastico>();
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest req = new URLRequest();
            req.ShowLoader = false;
            req.URL = EndPointManager.URLGetInstance().GetAnniScolastici;
            return req;
        }

        public override bool DecodeResponse(string Response)
        {
            JArray arrayResp = JArray.Parse(Response);
            for (int i = 0; i < arrayResp.Count; i++)
            {
                JObject resp = (JObject)arrayResp[i];
                AnnoScolastico as1 = new AnnoScolastico();
                as1.NameAs = resp["NomeAs"].ToString();
                list.Add(as1);
            }
            return true;
        }
    }

    public class AnnoScolastico
    {
        public string NameAs { get; set; }

        /// <summary>
        /// Returns the name, so anything that displays the object through its string form shows the
        /// year name.
        /// </summary>
        public override string ToString()
        {
            return this.NameAs;
        }
    }
}
