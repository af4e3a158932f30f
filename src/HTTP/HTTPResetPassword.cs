/*
 * Requests a password reset. Prepare posts the user code, the city code as IdDataBase and the
 * e-mail as form fields. DecodeResponse returns the server's Successful flag and keeps
 * MessageToShow.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    #region HTTPResetPassword
    public class HTTPResetPassword : HTTPBase<bool>
    {
        public string Username { get; set; }

        public string CityCode { get; set; }

        public string Email { get; set; }

        public string MessageToShow { get; set; }
        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                Method = RestServiceRequestMethod.Post,
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().ResetPassword,
                Parameters =
                {
                    { "codiceUser", Username },
                    { "IdDataBase", CityCode },
                    { "Email", Email }
                }
            };

            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            if(!string.IsNullOrEmpty(Response))
            {
                JObject JRoot = JObject.Parse(Response);

                // A reply without Successful makes the bool cast throw rather than return false.
                bool result = (bool)JRoot["Successful"];

                MessageToShow = (string)JRoot["MessageToShow"];

                return result;
            }
            // An empty body counts as failure and leaves MessageToShow as it was.
            return false;
        }
    }
    #endregion
}
