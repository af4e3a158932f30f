/*
 * Parses operations from JSON. The record letter is mapped by this class's own
 * TranslateRecordType, with the same letters as MovementPresenceItem, so a change to one mapping
 * does not reach the other. The day and source are kept as received strings.
 */
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    public class OperationItem {
        public int IDOperazione { get; set; }
        public bool White { get; set; }
        public RecordTypes RecordType { get; set; }
        public string Date { get; set; }
        public string Source { get; set; }

        public static OperationItem FromJObject (JObject JItem) {
            var newitem = new OperationItem {
                IDOperazione = (int)JItem["IDOperazione"],
                White = (bool)JItem["Bianco"],
                RecordType = TranslateRecordType((string)JItem["TipoRecord"]),
                Date = (string)JItem["Giorno"],
                Source = (string)JItem["Fonte"]
            };
            return newitem;
        }

        /// <summary>
        /// Each letter is matched in upper or lower case. A null or unlisted string throws, which
        /// aborts the object being built.
        /// </summary>
        private static RecordTypes TranslateRecordType (string str) {
            RecordTypes recordTypes = RecordTypes.P;
            switch (str) {
                case "P":
                case "p":
                    recordTypes = RecordTypes.P;
                    break;
                case "R":
                case "r":
                    recordTypes = RecordTypes.R;
                    break;
                case "S":
                case "s":
                    recordTypes = RecordTypes.S;
                    break;
                case "A":
                case "a":
                    recordTypes = RecordTypes.A;
                    break;
                case "N":
                case "n":
                    recordTypes = RecordTypes.N;
                    break;
                case "C":
                case "c":
                    recordTypes = RecordTypes.C;
                    break;
                default:
                    throw new Exception("Valore non i documentazione.");
            }
            return recordTypes;
        }

        /// <summary>
        /// One element that fails to parse throws out of the loop, so no partial list is returned.
        /// </summary>
        public static List<OperationItem> FromJArray (JArray JItems) {
            List<OperationItem> items = new List<OperationItem>();
            foreach (JObject JItem in JItems) {
                items.Add(FromJObject(JItem));
            }
            return items;
        }

        private static InvoiceStatus TranslateInvoiceStatus (string str) {
            InvoiceStatus status = InvoiceStatus.Paid; // di default si parte da Pagata
            if (str.Equals("Non pagata")) {
                status = InvoiceStatus.Unpaid;
            }
            return status;
        }
    }
}
