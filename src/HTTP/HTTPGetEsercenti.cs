/*
 * Retrieves the merchant list. Prepare points at the merchants endpoint without parameters, and
 * DecodeResponse turns the JSON array into MerchantItem objects.
 */
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetEsercenti : HTTPBase<bool>
    {
        /// <summary>
        /// Stays null until a non-empty response has been decoded.
        /// </summary>
        public List<MerchantItem> Merchants;      
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetEsercenti
            };
            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            // An empty body returns false; a body that is not a JSON array throws.
            if (!string.IsNullOrEmpty(Response))
            {
                JArray jArray = JArray.Parse(Response);
                Merchants = MerchantItem.FromJArray(jArray);
                return true;
            }
            return false;
        }
    }
}
