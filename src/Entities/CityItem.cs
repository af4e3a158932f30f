using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities
{
    /// <summary>
    /// A municipality served by the app: its code is the one the login token, the SPID info and the
    /// password reset are sent with.
    /// </summary>
    public class CityItem
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public static List<CityItem> FromJArray(JArray JItems)
        {
            List<CityItem> items = new List<CityItem>();
            foreach (JObject JItem in JItems)
            {
                items.Add(new CityItem
                {
                    Code = JItem["Code"].ToString(),
                    Name = JItem["Name"].ToString()
                });
            }
            return items;
        }
    }
}
