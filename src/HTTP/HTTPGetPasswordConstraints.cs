/*
 * Fetches password constraints. Prepare targets the constraints endpoint and sets
 * OverrideTokenToUse from APPWorkSpace.BearerToken, and DecodeResponse turns the JSON object into
 * PasswordConstraintsItem.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetPasswordConstraints: HTTPBase<bool>
    {
        public PasswordConstraintsItem PasswordConstraints;
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetPasswordConstraints
            };
            // The bearer token is read when the request is prepared, so it must already be stored
            // in APPWorkSpace.
            OverrideTokenToUse = APPWorkSpace.BearerToken;
            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            // An empty body returns false; JSON that is not an object throws.
            if (!string.IsNullOrEmpty(Response))
            {
                JObject jObject = JObject.Parse(Response);
                PasswordConstraints = PasswordConstraintsItem.FromJObject(jObject);
                return true;
            }
            return false;
        }
    }
}
