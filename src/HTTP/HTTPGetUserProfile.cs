/*
 * Loads the user's profile. Prepare targets the profile endpoint, and DecodeResponse parses a
 * non-empty JSON object body into a UserProfileItem kept in UserProfile. An empty body returns
 * false and leaves UserProfile unchanged.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetUserProfile : HTTPBase<bool>
    {
        public UserProfileItem UserProfile;

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetUserProfile
            };

            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            if(!string.IsNullOrEmpty(Response))
            {
                JObject JRoot = JObject.Parse(Response);

                UserProfile = UserProfileItem.FromJObject(JRoot);
                return true;
            }
            return false;
        }
    }
}
