/*
 * Loads provinces. The endpoint returns one JSON object, and DecodeResponse creates a Provincia
 * for each property, keeping its value as Code and discarding its key.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using com.albedex.velmevex.Core;
using Newtonsoft.Json;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetProvince : HTTPBase<bool>
    {
        public override bool DecodeResponse(string Response)
        {
            // An empty body returns false and keeps the previous Province list.
            if (!string.IsNullOrEmpty(Response))
            {
                JObject outParForm = JObject.Parse(Response);
                // A new list replaces any earlier one on each successful decode.
                Province = new List<Provincia>();
                foreach (var par in outParForm.Properties())
                {
                    Provincia provincia = new Provincia();
                    // For example, {"1":"AB","2":"CD"} yields Codes "AB" then "CD" in document
                    // order; a nested value would be stored as its JSON text.
                    provincia.Code = outParForm[par.Name].ToString();
                    Province.Add(provincia);
                }
                return true;
            }
            return false;
        }

        public List<Provincia> Province { get; set; }

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetProvince,
            };

            return URLRequest;

        }

    }

    public class Provincia
    {
        public string Code { get; set; }

    }
}
