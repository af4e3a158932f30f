/*
 * Logs in and loads the user's configuration. Prepare picks the bearer token and passes it to the
 * base class as OverrideTokenToUse. DecodeResponse reads the Successful flag. On success it copies
 * optional settings into the static APPWorkSpace, builds UserConfig, confirms the same token and
 * stores the login data. On failure it keeps only the server Message.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using System;
using Microsoft.Maui.Controls;
using System.Text;
using com.albedex.daylunch.Core;
using Microsoft.Maui.Storage;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetUserConfig : HTTPBase<bool>
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string CityCode { get; set; }
        public string Token { get; set; }
        public bool SpidAccess { get; set; }
        public string TokenToUse { get; set; }
        public string Message { get; set; }
        
        public override IHTTPRequest Prepare()
        {
            if (string.IsNullOrEmpty(Token))
            {
                // With no saved Token, one is built from the credentials. For example, Username a,
                // Password b and CityCode c give the text a|b|c|COMAPP, which is sent as UTF-8
                // Base64. This is the same four-slot layout that RestService.SetBearerToken splits
                // and rebuilds.
                TokenToUse = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{Username}|{Password}|{CityCode}|COMAPP"));
            }
            else
            {
                TokenToUse = Token;
            }
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetUserConfig
            };

            // TokenToUse stays on the instance so that DecodeResponse can later confirm exactly
            // this token. In RestService, a non-empty override token sends the call through a
            // separate HttpClient with that Bearer header.
            base.OverrideTokenToUse = TokenToUse;

            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            JObject JRoot = JObject.Parse(Response);

            // is successful
            bool result = (bool)JRoot["Successful"];

            // valorizzo username e password
            if (string.IsNullOrEmpty(Username) && string.IsNullOrEmpty(Password))
            {
                // When the caller logs in by token alone, the credentials come from the reply's
                // User object. This runs before the success check, so User has to be present even
                // in a failed reply.
                Username = (string)JRoot["User"]["UserName"];
                Password = (string)JRoot["User"]["Password"];
            }

            if (result)
            {

                // Each optional setting is copied only when its key exists and is not JSON null.
                // Otherwise the value already in APPWorkSpace is left in place.
                if (JRoot["PswAttivaSuPagante"] != null && JRoot["PswAttivaSuPagante"].Type != JTokenType.Null)
                {
                    APPWorkSpace.PswAttivaSuPagante = (bool)JRoot["PswAttivaSuPagante"];
                }

                if (JRoot["AbilitaDichiarazioneWelfare"] != null && JRoot["AbilitaDichiarazioneWelfare"].Type != JTokenType.Null)
                {
                    APPWorkSpace.AbilitaDichiarazioneWelfare = (bool)JRoot["AbilitaDichiarazioneWelfare"];
                }

                if (JRoot["UrlVideo"] != null && JRoot["UrlVideo"].Type != JTokenType.Null)
                {
                    APPWorkSpace.UrlVideo = (string)JRoot["UrlVideo"];
                }

                if (JRoot["UrlPlayerVideo"] != null && JRoot["UrlPlayerVideo"].Type != JTokenType.Null)
                {
                    APPWorkSpace.UrlPlayerVideo = (string)JRoot["UrlPlayerVideo"];
                }

                if (JRoot["NuovaIscrizioneInternaAbilitata"] != null && JRoot["NuovaIscrizioneInternaAbilitata"].Type != JTokenType.Null)
                {
                    APPWorkSpace.NuovaIscrizioneInternaAbilitata = (bool)JRoot["NuovaIscrizioneInternaAbilitata"];
                }

                if (JRoot["RinnoviIscrizioneAbilitati"] != null && JRoot["RinnoviIscrizioneAbilitati"].Type != JTokenType.Null)
                {
                    APPWorkSpace.RinnoviIscrizioneAbilitati = (bool)JRoot["RinnoviIscrizioneAbilitati"];
                }

                if (JRoot["RinnoviIscrizioneLink"] != null && JRoot["RinnoviIscrizioneLink"].Type != JTokenType.Null)
                {
                    APPWorkSpace.RinnoviIscrizioneLink = JRoot["RinnoviIscrizioneLink"].ToString();
                }

                if (JRoot["UrlTman"] != null && JRoot["UrlTman"].Type != JTokenType.Null)
                {
                    APPWorkSpace.TMANBaseURL = JRoot["UrlTman"].ToString();
                }
                
                // This code only ever sets Spid to true. A source without SPIDAPP does not reset a
                // value left true by an earlier login.
                if (JRoot["User"]["Source"].ToString().Contains("SPIDAPP"))
                    APPWorkSpace.Spid = true;

                APPWorkSpace.UserConfig = UserConfigItem.FromJObject(JRoot);
                // DisabilitaDelegati receives the AbilitaMenuDelegati value as sent. A missing or
                // null key sets it to false, unlike the settings above, which keep their previous
                // value.
                string DisabilitaDelegati = "AbilitaMenuDelegati";
                if (JRoot[DisabilitaDelegati] != null && JRoot[DisabilitaDelegati].Type != JTokenType.Null)
                {
                    APPWorkSpace.DisabilitaDelegati = (bool)JRoot[DisabilitaDelegati];
                }
                else
                {
                    APPWorkSpace.DisabilitaDelegati = false;
                }

                // The token is confirmed only after a successful reply, and it is the same
                // TokenToUse that Prepare chose.
                APPWorkSpace.ConfirmToken(TokenToUse);

                // get default city
                if (string.IsNullOrEmpty(CityCode))
                    CityCode = APPWorkSpace.GetCityCode();

                // The password argument is null, and Spid is passed as its bool text, True or
                // False.
                LoginData.SetLoginData(Username, null, CityCode, APPWorkSpace.BearerToken, APPWorkSpace.Spid.ToString());
                return result;
            }
            else
            {
                // On failure only Message is filled. APPWorkSpace settings and login data are left
                // alone, but Username and Password may already have been taken from the reply.
                Message = (string)JRoot["Message"];
                return result;
            }

        }
    }
}
