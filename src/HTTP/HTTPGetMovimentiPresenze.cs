/*
 * Fetches attendance movements between two dates. Prepare sends FromDate and ToDate as the dal and
 * al parameters, and DecodeResponse builds MovementPresenceItem objects from the JSON array.
 */
using System;
using System.Collections.Generic;
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetMovimentiPresenze : HTTPBase<bool>
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public List<MovementPresenceItem> MovementPresences;
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetMovimentiPresenze,
                Parameters = {
                { "dal", FromDate.ToString("yyyy-MM-dd", DateUtilities.InvariantCultureWithIso8601) },
                { "al", ToDate.ToString("yyyy-MM-dd", DateUtilities.InvariantCultureWithIso8601) }
                }
            };
            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            // An empty body returns false and leaves MovementPresences untouched.
            if (!string.IsNullOrEmpty(Response))
            {
                JArray jArray = JArray.Parse(Response);
                MovementPresences = MovementPresenceItem.FromJArray(jArray);
                return true;
            }
            return false;
        }
    }
}
