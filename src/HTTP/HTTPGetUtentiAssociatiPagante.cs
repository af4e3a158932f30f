/*
 * Lists the users linked to a paying account. Prepare targets that endpoint and hands TokenToUse
 * to the base class as the override token. DecodeResponse turns a JSON array body into UserLogin
 * entries.
 */
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace com.albedex.velmevex.HTTP
{
    class HTTPGetUtentiAssociatiPagante : HTTPBase<bool>
    {
        public List<UserLogin> UserLogins;

        public string TokenToUse { get; set; }

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetUtentiAssociatiAPagante
            };

            base.OverrideTokenToUse = TokenToUse;

            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            if(!string.IsNullOrEmpty(Response))
            {
                JArray JRoot = JArray.Parse(Response);

                UserLogins = UserLogin.FromJArray(JRoot);
                return true;
            }
            // An empty body returns false and leaves UserLogins untouched.
            return false;
        }
    }
}
