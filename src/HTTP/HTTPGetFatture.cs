/*
 * Retrieves the invoice list. Prepare targets the invoices endpoint, and DecodeResponse builds
 * InvoiceItem objects from the JSON array; the lines of a single invoice come from
 * HTTPGetDettaglioFattura instead.
 */
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using com.albedex.velmevex.Core;
using System.Security.AccessControl;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetFatture : HTTPBase<bool>
    {
        /// <summary>
        /// Null until decoded; a later empty response returns false and keeps the previous list.
        /// </summary>
        public List<InvoiceItem> Invoices;

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetFatture
            };
            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            if (!string.IsNullOrEmpty(Response))
            {
                JArray jArray = JArray.Parse(Response);
                Invoices = InvoiceItem.FromJArray(jArray);
                return true;
            }
            return false;
        }
    }
}
