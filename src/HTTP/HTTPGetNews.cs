/*
 * Retrieves the news list. Prepare targets the news endpoint with no parameters, and
 * DecodeResponse builds NewsItem objects from the returned JSON array.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetNews : HTTPBase<bool>
    {
        /// <summary>
        /// Null until a non-empty response is decoded; malformed JSON throws rather than returning
        /// false.
        /// </summary>
        public List<NewsItem> News;
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetNews
            };
            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            if (!string.IsNullOrEmpty(Response))
            {
                JArray jArray = JArray.Parse(Response);
                News = NewsItem.FromJArray(jArray);
                return true;
            }
            return false;
        }
    }
}
