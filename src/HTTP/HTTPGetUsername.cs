/*
 * Calls the same user-config endpoint as HTTPGetUserConfig but reads only the user name:
 * DecodeResponse takes User.UserName from the reply and returns the server's Successful flag.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetUsername:HTTPBase<bool>
    {
        public string Token { get; set; }
        public string Username { get; set; }
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetUserConfig
            };

            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            JObject JRoot = JObject.Parse(Response);

            // is successful
            bool result = (bool)JRoot["Successful"];

            // UserName is read whatever the flag says, so a reply lacking User throws instead of
            // returning false.
            Username = (string)JRoot["User"]["UserName"];

            return result;
        }
    }
}
