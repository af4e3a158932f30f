/*
 * Builds one menu day from JSON. The allergen and dish arrays are handed to
 * AllergenItem.FromJArray and DishItem.FromJArray. The date parts come from the nested "Day"
 * object. Each part is Base64 text decoded by Helper.FromBase64ToUTF8, except Date, which is
 * stored as received.
 */
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    public class MenuDayItem {
        public List<AllergenItem> Allergens { get; set; }
        public string Date { get; set; }
        public string Day { get; set; }
        public string Month { get; set; }
        public string Year { get; set; }
        public string WeekDay { get; set; }
        public string WeekDayShortName { get; set; }
        public string MonthName { get; set; }
        public string MonthShortName { get; set; }
        public List<DishItem> Dishes { get; set; }

        public static MenuDayItem FromJObject (JObject JItem) {
            var newitem = new MenuDayItem {
                Allergens = AllergenItem.FromJArray((JArray)JItem["Allergens"])
            };
            // "Day" must be present and must be an object. If it is missing, jDay is null and the
            // next line throws; if it is another token type, this cast throws.
            JObject jDay = (JObject)JItem["Day"];
            newitem.Date = (string)jDay["Date"];
            // Each of these keys is required, because ToString on a missing key throws before any
            // decoding.
            newitem.Day = Helper.FromBase64ToUTF8(jDay["Dd"].ToString());
            newitem.Month = Helper.FromBase64ToUTF8(jDay["Mm"].ToString());
            newitem.Year = Helper.FromBase64ToUTF8(jDay["Year"].ToString());
            newitem.WeekDay = Helper.FromBase64ToUTF8(jDay["WeekDay"].ToString());
            newitem.WeekDayShortName = Helper.FromBase64ToUTF8(jDay["WeekDayShortName"].ToString());
            newitem.MonthName = Helper.FromBase64ToUTF8(jDay["MonthName"].ToString());
            newitem.MonthShortName = Helper.FromBase64ToUTF8(jDay["MonthShortName"].ToString());
            newitem.Dishes = DishItem.FromJArray((JArray)JItem["Dishes"]);
            return newitem;
        }

        public static List<MenuDayItem> FromJArray (JArray JItems) {
            List<MenuDayItem> items = new List<MenuDayItem>();
            foreach (JObject JItem in JItems) {
                items.Add(FromJObject(JItem));
            }
            return items;
        }
    }
}
