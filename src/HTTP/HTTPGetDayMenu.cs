/*
 * Requests the menu for the day in Date and builds a MenuDayItem from the returned object.
 */
using System;

using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetDayMenu : HTTPBase<bool>
    {
        public MenuDayItem MenuDay;
        public DateTime Date{ get; set; }

        public override IHTTPRequest Prepare()
        {
            // Prepare also sets the client token on the shared RestService from the configured API
            // key, before Execute sends the request.
            RestService.GetInstance().SetClientToken(APPWorkSpace.UserConfig.ApiKey);
            
            URLRequest req = new URLRequest();
            req.ShowLoader = false;
            req.URL = EndPointManager.URLGetInstance().GetDayMenu;
            // Only the day part of Date is sent, zero-padded year-month-day; its time of day is
            // dropped.
            req.Parameters.Add("date", this.Date.ToString("yyyy-MM-dd"));
            return req;
        }

        public override bool DecodeResponse(string Response)
        {
            if (!string.IsNullOrEmpty(Response))
            {
                JObject resp = JObject.Parse(Response);
                this.MenuDay = MenuDayItem.FromJObject(resp);
                return true;
            }
            else
                return false;
        }
    }
}
