/*
 * Retrieves top-ups. Prepare targets the recharges endpoint with no parameters, and DecodeResponse
 * turns the JSON array into RechargeItem objects.
 */
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetRicariche : HTTPBase<bool>
    {
        /// <summary>
        /// Null until decoded; an empty body returns false and leaves the list unchanged.
        /// </summary>
        public List<RechargeItem> Recharges;
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetRicariche
            };
            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            if (!string.IsNullOrEmpty(Response))
            {
                JArray jArray = JArray.Parse(Response);
                Recharges = RechargeItem.FromJArray(jArray);
                return true;
            }
            return false;
        }
    }
}
