/*
 * Builds invoice records from JSON objects with Italian keys. FromJArray passes each array element
 * to FromJObject, which copies the fields and turns the status text into an InvoiceStatus through
 * TranslateInvoiceStatus. Details is only set to an empty list by the constructor and is never
 * filled from JSON.
 */
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    public class InvoiceItem {
        public int Number { get; set; }
        public InvoiceStatus Status { get; set; }
        public string Amount { get; set; }
        public string IssueDate { get; set; }
        public string ExpirationDate { get; set; }
        public string Period { get; set; }
        public List<string> Details { get; set; }

        public InvoiceItem () {
            Details = new List<string>();
        }

        /// <summary>
        /// A missing "Numero" key makes the int cast throw, and a missing "Stato" makes ToString
        /// throw; the string fields just become null when their keys are absent.
        /// </summary>
        public static InvoiceItem FromJObject (JObject JItem) {
            InvoiceItem newitem = new InvoiceItem {
                Number = (int)JItem["Numero"],
                Status = TranslateInvoiceStatus(JItem["Stato"].ToString()),
                Amount = (string)JItem["Importo"],
                IssueDate = (string)JItem["DataEmissione"],
                ExpirationDate = (string)JItem["DataScadenza"],
                Period = (string)JItem["Periodo"]
            };
            return newitem;
        }

        public static List<InvoiceItem> FromJArray (JArray JItems) {
            List<InvoiceItem> items = new List<InvoiceItem>();
            // Each element is cast to JObject, so any non-object element throws an
            // InvalidCastException and no list is returned.
            foreach (JObject JItem in JItems) {
                items.Add(FromJObject(JItem));
            }
            return items;
        }

        /// <summary>
        /// Only the exact, case-sensitive text "Non pagata" gives Unpaid; "non pagata", "Pagata" or
        /// any other text gives Paid, and a null string throws.
        /// </summary>
        private static InvoiceStatus TranslateInvoiceStatus (string str) {
            InvoiceStatus status = InvoiceStatus.Paid; // di default si parte da Pagata
            if (str.Equals("Non pagata")) {
                status = InvoiceStatus.Unpaid;
            }
            return status;
        }
    }
}
