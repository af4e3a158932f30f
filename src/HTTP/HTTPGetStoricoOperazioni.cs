/*
 * Fetches the operation history. Prepare points the request at the history endpoint, and
 * DecodeResponse parses a JSON array body into OperationItem objects kept in Operations.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetStoricoOperazioni : HTTPBase<bool>
    {
        public List<OperationItem> Operations;

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetStoricoOperazioni
            };

            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            if(!string.IsNullOrEmpty(Response))
            {
                JArray JRoot = JArray.Parse(Response);

                Operations = OperationItem.FromJArray(JRoot);
                return true;
            }
            // An empty body returns false and leaves Operations as it was, which is null before
            // any successful decode.
            return false;
        }
    }
}
