/*
 * Builds the dishes of a day's menu from the server JSON, decoding the Base64 name and image
 * address into UTF-8 text.
 */
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    public class DishItem {
        public int ID { get; set; }
        public string Name { get; set; }
        public string ImageURI { get; set; }

        public static DishItem FromJObject (JObject JItem) {
            return new DishItem {
                ID = (int)JItem["Id"],
                Name = Helper.FromBase64ToUTF8(JItem["Name"].ToString()),
                ImageURI = Helper.FromBase64ToUTF8(JItem["URI"].ToString())
            };
        }

        /// <summary>
        /// Keeps the server's order, which becomes the order of the tiles in the carousel groups.
        /// </summary>
        public static List<DishItem> FromJArray (JArray JItems) {
            List<DishItem> items = new List<DishItem>();
            foreach (JObject JItem in JItems) {
                items.Add(FromJObject(JItem));
            }
            return items;
        }
    }
}
