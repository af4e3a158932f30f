using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    /// <summary>
    /// The recipe of one dish and its ingredients, as shown on the dish details page.
    /// </summary>
    public class DishDetailsItem {
        public string Recipe { get; set; }
        public List<DishIngredientItem> Ingredients { get; set; }

        public static DishDetailsItem FromJObject (JObject JItem) {
            // The recipe arrives Base64-encoded, like the dish names.
            return new DishDetailsItem {
                Recipe = Helper.FromBase64ToUTF8(JItem["Recipe"].ToString()),
                Ingredients = DishIngredientItem.FromJArray((JArray)JItem["Ingredients"])
            };
        }
    }
}
