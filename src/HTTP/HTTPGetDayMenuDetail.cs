/*
 * Fetches the details of one dish on a given date. Prepare sets the client token from the stored
 * API key and puts the date and dish id in the request's Parameters, and DecodeResponse maps the
 * JSON object into DishDetails.
 */
using System;
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetDayMenuDetail : HTTPBase<bool>
    {
        public DateTime Date { get; set; }
        public int DishID { get; set; }
        public DishDetailsItem DishDetails { get; set; }
        public override IHTTPRequest Prepare()
        {
            RestService.GetInstance().SetClientToken(APPWorkSpace.UserConfig.ApiKey);
            // Unlike the day-menu request, these values travel in Parameters instead of being
            // joined onto the URL; the date uses the yyyy-MM-dd pattern.
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL= EndPointManager.URLGetInstance().GetDayMenuDetail,
                Parameters = {
                    { "date", Date.ToString("yyyy-MM-dd") },
                    {"piattoId", DishID.ToString() }                                       
                }
            };
            return URLRequest;
        }

        public override bool DecodeResponse(string Response)
        {
            // An empty body returns false and leaves DishDetails unchanged.
            if (!string.IsNullOrEmpty(Response))
            {
                JObject jObject = JObject.Parse(Response);
                DishDetails = DishDetailsItem.FromJObject(jObject);
                return true;
            }
            return false;
        }
    }
}
