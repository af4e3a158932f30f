using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    /// <summary>
    /// One entry of the user config's "CustomWidgets" list. The app reads no field of it.
    /// </summary>
    public class CustomWidgetItem {
        public static List<CustomWidgetItem> FromJArray (JArray JItems) {
            List<CustomWidgetItem> items = new List<CustomWidgetItem>();
            foreach (JObject JItem in JItems) {
                items.Add(new CustomWidgetItem());
            }
            return items;
        }
    }
}
