/*
 * Reads one ingredient from the server's JSON and formats its numbers for display. FromJObject
 * decodes the Base64 name and image URI and reads grams, calories and carbohydrates as doubles.
 * FromJArray maps each array element through FromJObject, keeping the server's order.
 */
using System.Globalization;
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    /// <summary>
    /// One ingredient row of a dish: the units are in the column headers (Gr., Kcal., Carb.), so
    /// the texts carry only the number.
    /// </summary>
    public class DishIngredientItem {
        public string Name { get; set; }
        public string ImageURI { get; set; }
        public double Grams { get; set; }
        public double KCal { get; set; }
        public double Carboidrats { get; set; }

        public string GramsSTR {
            get {
                // "0.##" drops trailing zeros and keeps at most two decimals, with the Italian
                // comma: 12.5 gives "12,5", 3.456 gives "3,46", 40.0 gives "40".
                return Grams.ToString("0.##", CultureInfo.GetCultureInfo("it-IT"));
            }
        }

        public string KCalSTR {
            get {
                return KCal.ToString("0.##", CultureInfo.GetCultureInfo("it-IT"));
            }
        }

        public string CarboidratsSTR {
            get {
                return Carboidrats.ToString("0.##", CultureInfo.GetCultureInfo("it-IT"));
            }
        }

        /// <summary>
        /// If the Name or URI key is absent, the indexer returns null and calling ToString on it
        /// throws.
        /// </summary>
        public static DishIngredientItem FromJObject (JObject JItem) {
            // Name and URI arrive Base64-encoded, as in DishItem.
            return new DishIngredientItem {
                Name = Helper.FromBase64ToUTF8(JItem["Name"].ToString()),
                ImageURI = Helper.FromBase64ToUTF8(JItem["URI"].ToString()),
                Grams = (double)JItem["Grams"],
                KCal = (double)JItem["KCal"],
                Carboidrats = (double)JItem["Carboidrats"]
            };
        }

        public static List<DishIngredientItem> FromJArray (JArray JItems) {
            List<DishIngredientItem> items = new List<DishIngredientItem>();
            // An element that isn't a JSON object fails the cast and throws.
            foreach (JObject JItem in JItems) {
                items.Add(FromJObject(JItem));
            }
            return items;
        }
    }
}
