/*
 * Fetches one day's menu for a diet. Prepare sets the client token from the stored API key and
 * builds the request URL, then DecodeResponse turns the returned JSON object into MenuDay and
 * returns true, or false on an empty body.
 */
using System;
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetDayMenuByDietId : HTTPBase<bool>
    {
        public DateTime Date { get; set; }
        public String DietaID{ get; set; }
        public MenuDayItem MenuDay;
        public override IHTTPRequest Prepare()
        {
            RestService.GetInstance().SetClientToken(APPWorkSpace.UserConfig.ApiKey);
             // The date goes into the query as yyyy-MM-dd, and DietaID is appended exactly as
             // given.
             URLRequest URLRequest = new URLRequest()
             {
                 ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetDayMenuByDietId + "?data=" + Date.ToString("yyyy-MM-dd") +  "&dietaId=" + DietaID
            };
            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            // A null or empty body returns false and leaves MenuDay at its prior value; text that
            // is not a JSON object throws from JObject.Parse.
            if (!string.IsNullOrEmpty(Response))
            {
                JObject jObject = JObject.Parse(Response);
                MenuDay = MenuDayItem.FromJObject(jObject);
                return true;
            }
            return false;
        }
    }
}
