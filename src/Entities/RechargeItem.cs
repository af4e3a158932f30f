/*
 * Parses recharge records from JSON. Every field is kept as the received string except DataDate,
 * which is converted through DateUtilities.ConvertToGregorianCalendar. FromJArray maps each array
 * element through FromJObject.
 */
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    public class RechargeItem {
        public string UserCode { get; set; }
        public string Date { get; set; }
        public DateTime DataDate { get; set; }
        public string Store { get; set; }
        public string Amount { get; set; }
        public string Purpose { get; set; }
        public string Service { get; set; }

        public static RechargeItem FromJObject (JObject JItem) {
            return new RechargeItem {
                UserCode = (string)JItem["CodiceUtente"],
                Date = (string)JItem["Data"],
                DataDate = DateUtilities.ConvertToGregorianCalendar((DateTime)JItem["DataDate"]),
                Store = (string)JItem["Negozio"],
                Amount = (string)JItem["Importo"],
                Purpose = (string)JItem["Causale"],
                Service = (string)JItem["Servizio"]
            };
        }

        public static List<RechargeItem> FromJArray (JArray JItems) {
            List<RechargeItem> items = new List<RechargeItem>();
            // Any non-object element throws an InvalidCastException, so no list is returned.
            foreach (JObject JItem in JItems) {
                items.Add(FromJObject(JItem));
            }
            return items;
        }
    }
}
