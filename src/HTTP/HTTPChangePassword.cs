/*
 * Changes the password by POSTing the old password and the new one twice. On success it refreshes
 * the stored credentials and the bearer token with the new password. DecodeResponse reads
 * Successful and MessageToShow and returns the flag, so Result is false both for an empty body and
 * for a refusal.
 */
using Newtonsoft.Json.Linq;
using com.albedex.daylunch.Core;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPChangePassword : HTTPBase<bool>
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string NewPassword2 { get; set; }
        public string MessageToShow { get; set; }
        public string UserCode { get; set; }

        public override IHTTPRequest Prepare()
        {
            URLRequest req = new URLRequest();
            req.Method = RestServiceRequestMethod.Post;
            req.ShowLoader = false;
            req.URL = EndPointManager.URLGetInstance().ChangePassword;
            req.Parameters.Add("OldPassword", OldPassword);
            req.Parameters.Add("NewPassword", NewPassword);
            req.Parameters.Add("NewPassword2", NewPassword2);
            return req;
        }

        public override bool DecodeResponse(string Response)
        {
            if (!string.IsNullOrEmpty(Response))
            {
                JObject resp = JObject.Parse(Response);
                bool successful = (bool)resp["Successful"];
                this.MessageToShow = (string)resp["MessageToShow"];
                if (successful)
                {
                    // The steps below run only after the server accepted the change. The stored
                    // password becomes NewPassword, and a missing city code is filled from the
                    // workspace before either is used.
                    com.albedex.velmevex.Core.APPWorkSpace.TemporaryToken = null;
                    LoginData userData = LoginData.GetLoginData();
                    userData.Password = NewPassword;
                    if (string.IsNullOrEmpty(userData.CityCode))
                    {
                        userData.CityCode = com.albedex.velmevex.Core.APPWorkSpace.GetCityCode();
                    }
                    // The user code is read from the current bearer token before SetBearerToken
                    // runs. The saved login data then takes APPWorkSpace.BearerToken as it reads
                    // after that call.
                    this.UserCode = LoginData.GetUserCodeFromBearerToken(com.albedex.velmevex.Core.APPWorkSpace.BearerToken);
                    RestService.GetInstance().SetBearerToken(this.UserCode, userData.Password, userData.CityCode, userData.Token);
                    LoginData.SetLoginData(userData.Username, userData.Password, userData.CityCode, com.albedex.velmevex.Core.APPWorkSpace.BearerToken, com.albedex.velmevex.Core.APPWorkSpace.Spid.ToString());
                }
                return successful;
            }
            else
            {
                return false;
            }
        }
    }
}
