/*
 * Builds news-style communications from the server JSON. Each item holds a subject, HTML-encoded
 * text and a creation date, which is then formatted for display.
 */
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    /// <summary>
    /// One communication shown in the app's list, with its display-ready date.
    /// </summary>
    public class CommunicationItem {
        public string Subject { get; set; }
        /// <summary>
        /// HTML-encoded; the detail page decodes it.
        /// </summary>
        public string Text { get; set; }
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Always formats as day/month/year in the Gregorian invariant culture, whatever the
        /// device's culture.
        /// </summary>
        public string CreationDateSTR {
            get {
                return CreationDate.ToString("dd/MM/yyyy", DateUtilities.InvariantCultureWithIso8601);
            }
        }

        /// <summary>
        /// "CreationDate" must be present, because ToString on a missing key throws. When the JSON
        /// also has "CreationDateDT", that typed value wins and is normalised to the Gregorian
        /// calendar.
        /// </summary>
        public static CommunicationItem FromJObject (JObject JItem) {
            var newitem = new CommunicationItem {
                Subject = (string)JItem["Subject"],
                Text = (string)JItem["Text"]
            };
            // "CreationDate" is parsed first. "CreationDateDT", when present, replaces it.
            newitem.CreationDate = DateUtilities.ParseGregorianCalendar(JItem["CreationDate"].ToString());
            if (JItem["CreationDateDT"] != null) {
                newitem.CreationDate = DateUtilities.ConvertToGregorianCalendar((DateTime)JItem["CreationDateDT"]);
            }
            return newitem;
        }

        /// <summary>
        /// Every element must be a JSON object, or the cast throws. An empty array gives an empty
        /// list.
        /// </summary>
        public static List<CommunicationItem> FromJArray (JArray JItems) {
            List<CommunicationItem> items = new List<CommunicationItem>();
            foreach (JObject JItem in JItems) {
                items.Add(FromJObject(JItem));
            }
            return items;
        }
    }
}
