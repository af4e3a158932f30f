/*
 * Fetches the communications with a GET and converts the returned JSON array into
 * CommunicationItem objects through CommunicationItem.FromJArray.
 */
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetComunicazioni : HTTPBase<bool>
    {
        public List<CommunicationItem> Communications;      
        public override IHTTPRequest Prepare()
        {
            URLRequest req = new URLRequest();
            req.ShowLoader = false;
            req.URL = Core.EndPointManager.URLGetInstance().GetComunicazioni;            
            return req;
        }

        public override bool DecodeResponse(string Response)
        {
            // An empty body gives Result false and leaves Communications as it was, which is null
            // on a fresh instance. A body that is not an array throws and reaches OnError.
            if (!string.IsNullOrEmpty(Response))
            {
                JArray arrayResp = JArray.Parse(Response);
                this.Communications = CommunicationItem.FromJArray(arrayResp);
                return true;
            }
            else
                return false;
        }
    }
}
