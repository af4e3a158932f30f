/*
 * Searches municipalities by text. Prepare URL-encodes SearchText into the src parameter, and
 * DecodeResponse replaces Cities with the list built from the returned JSON array.
 */
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetElencoComuni : HTTPBase<bool>
    {
        public int SearchCounter { get; set; }
        public string SearchText { get; set; }
        public List<CityItem> Cities;
        /// <summary>
        /// Cities starts as an empty list, so readers see no results rather than null before any
        /// response arrives.
        /// </summary>
        public HTTPGetElencoComuni()
        {
            Cities = new List<CityItem>();
        }
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetElencoComuni,
                Parameters = {
                    { "src", System.Web.HttpUtility.UrlEncode(SearchText) }
            }
            };
            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            // An empty body returns false and keeps the previous Cities.
            if (!string.IsNullOrEmpty(Response))
            {
                JArray jArray = JArray.Parse(Response);
                Cities = CityItem.FromJArray(jArray);
                return true;
            }
            return false;
        }
    }
}
