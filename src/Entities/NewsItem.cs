/*
 * Parses news entries from JSON and formats their publishing date for display. The date comes from
 * the "PublishingDate" text and is replaced by the "PublishingDateDT" value when that key exists.
 * The other fields are copied as received, and FromJArray maps each element through FromJObject.
 */
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    public class NewsItem {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Author { get; set; }
        public string HtmlText { get; set; }
        public string ContentURL { get; set; }
        public DateTime PublishingDate { get; set; }

        public string PublishingDateSTR {
            get {
                // Zero-padded day and month plus a four-digit year, separated by slashes,
                // formatted with the DateUtilities culture so the device locale does not change
                // it.
                return PublishingDate.ToString("dd/MM/yyyy", DateUtilities.InvariantCultureWithIso8601);
            }
        }

        public string PublishingDateSTR2 {
            get {
                // Same format as PublishingDateSTR, with an Italian prefix for display.
                return "Pubblicato il " + PublishingDate.ToString("dd/MM/yyyy", DateUtilities.InvariantCultureWithIso8601);
            }
        }

        public static NewsItem FromJObject (JObject JItem) {
            var newitem = new NewsItem {
                ID = (int)JItem["ID"],
                Title = (string)JItem["Title"],
                Text = (string)JItem["Text"],
                Author = (string)JItem["Author"],
                HtmlText = (string)JItem["HtmlText"],
                ContentURL = (string)JItem["ContentURL"]
            };
            // "PublishingDate" must exist even when the DT key is sent, because it is parsed first
            // and ToString on a missing key throws.
            newitem.PublishingDate = DateUtilities.ParseGregorianCalendar(JItem["PublishingDate"].ToString());
            if (JItem["PublishingDateDT"] != null) {
                newitem.PublishingDate = DateUtilities.ConvertToGregorianCalendar((DateTime)JItem["PublishingDateDT"]);
            }
            return newitem;
        }

        public static List<NewsItem> FromJArray (JArray JItems) {
            List<NewsItem> items = new List<NewsItem>();
            foreach (JObject JItem in JItems) {
                items.Add(FromJObject(JItem));
            }
            return items;
        }
    }
}
