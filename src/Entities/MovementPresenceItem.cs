/*
 * Parses day-level presence records from JSON and offers Italian display strings for lists.
 * FromJObject reads the day from the "Giorno" text and replaces it with "GiornoDT" when that key
 * exists. The record letter is mapped by TranslateRecordType, which throws on an unknown letter.
 * That exception also stops FromJArray, so one bad element loses the whole list.
 */
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    public class MovementPresenceItem {
        public int UserCode { get; set; }
        public DateTime Day { get; set; }
        public bool White { get; set; }
        /// <summary>
        /// TranslateRecordType never returns None, so None stays only on objects not built through
        /// FromJObject.
        /// </summary>
        public RecordTypes RecordType { get; set; } = RecordTypes.None;
        public DateTime InsertDate { get; set; }

        /// <summary>
        /// Only S, A and R get Italian text; every other type shows its enum name, e.g. P gives
        /// "P".
        /// </summary>
        public string RecordTypeDesc {
            get {
                switch (RecordType) {
                    case RecordTypes.S: return "Servizio sospeso";
                    case RecordTypes.A: return "Servizio riattivato";
                    case RecordTypes.R: return "Richiesta disdetta giornaliera";
                    default: return RecordType.ToString();
                }
            }
        }

        /// <summary>
        /// Same as RecordTypeDesc except that R gets the shorter wording.
        /// </summary>
        public string RecordTypeDesc2 {
            get {
                switch (RecordType) {
                    case RecordTypes.S: return "Servizio sospeso";
                    case RecordTypes.A: return "Servizio riattivato";
                    case RecordTypes.R: return "Disdetta giornaliera";
                    default: return RecordType.ToString();
                }
            }
        }

        public string DaySTR {
            get {
                // Day of month padded to two digits, e.g. 5 gives "05".
                return Day.Day.ToString("00");
            }
        }

        public string MonthSTR {
            get {
                // Italian three-letter month abbreviations keyed by month number.
                switch (Day.Month) {
                    case 1: return "Gen";
                    case 2: return "Feb";
                    case 3: return "Mar";
                    case 4: return "Apr";
                    case 5: return "Mag";
                    case 6: return "Giu";
                    case 7: return "Lug";
                    case 8: return "Ago";
                    case 9: return "Set";
                    case 10: return "Ott";
                    case 11: return "Nov";
                    case 12: return "Dic";
                    default: return Day.Month.ToString();
                }
            }
        }

        public string WhiteDesc {
            get {
                // Returns an empty string, not null, so bindings can show it directly.
                if (White) {
                    return "Pasto in bianco";
                }
                return "";
            }
        }

        public static MovementPresenceItem FromJObject (JObject JItem) {
            var newitem = new MovementPresenceItem {
                UserCode = (int)JItem["CodiceUtente"],
                Day = DateUtilities.ParseGregorianCalendar(JItem["Giorno"].ToString())
            };
            // When present, the DateTime value wins over the parsed text.
            if (JItem["GiornoDT"] != null) {
                newitem.Day = DateUtilities.ConvertToGregorianCalendar((DateTime)JItem["GiornoDT"]);
            }
            // White is set only when the value reads exactly "False" or "True". Text such as
            // "true", "1", or a missing key leaves White false instead of throwing.
            if (((string)JItem["Bianco"]) == "False" || ((string)JItem["Bianco"]) == "True") {
                newitem.White = (bool)JItem["Bianco"];
            }
            newitem.RecordType = TranslateRecordType((string)JItem["TipoRecord"]);
            // A missing "DataInserimentoDate" makes the DateTime cast throw.
            newitem.InsertDate = DateUtilities.ConvertToGregorianCalendar((DateTime)JItem["DataInserimentoDate"]);
            return newitem;
        }

        public static List<MovementPresenceItem> FromJArray (JArray JItems) {
            List<MovementPresenceItem> items = new List<MovementPresenceItem>();
            foreach (JObject JItem in JItems) {
                items.Add(FromJObject(JItem));
            }
            return items;
        }

        /// <summary>
        /// Accepts each letter in upper or lower case. The starting value P is overwritten in every
        /// branch that does not throw. A null or unlisted string hits the default branch and
        /// throws.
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
    }
}
