/*
 * Fetches one invoice with its detail lines. Prepare sends the invoice number as the codicefattura
 * parameter. DecodeResponse expects a JSON array whose first element holds a Fattura object and a
 * Dettaglio array of strings; it builds Invoice from the first and appends each string to
 * Invoice.Details.
 */
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Core;
using System.Security.AccessControl;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetDettaglioFattura : HTTPBase<bool>
    {
        public int InvoiceNumber { get; set; }
        public InvoiceItem Invoice { get; set; }
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetDettaglioFattura,
                Parameters = {
                { "codicefattura", InvoiceNumber.ToString() },
                }
            };
            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            if (!string.IsNullOrEmpty(Response))
            {
                // Only element 0 is read: an empty array throws on the index, and a missing
                // Dettaglio makes the loop throw.
                JArray jArray = JArray.Parse(Response);
                JObject jInvoice = (JObject)jArray[0]["Fattura"];
                JArray array = (JArray)jArray[0]["Dettaglio"];

                Invoice = InvoiceItem.FromJObject(jInvoice);
                foreach (var jDetail in array)
                {
                    // Each entry is cast to string, so a numeric line such as 12 is added as "12".
                    string detail = (string)jDetail;
                    Invoice.Details.Add(detail);
                }

                return true;
            }
            return false;
        }
    }
}
