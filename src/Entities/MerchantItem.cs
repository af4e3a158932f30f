/*
 * Builds merchant records from JSON, each with an optional map pin. FromJObject fills every field
 * first and then calls SetMapPin. The pin copies Description, AddressDescOne and the coordinates
 * at that moment, so setting those properties later does not update MapPin.
 */
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    public class MerchantItem {
        public string Code { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public float Lat { get; set; }
        public float Lng { get; set; }
        public Pin MapPin { get; private set; }

        /// <summary>
        /// Joins Address and City with ", " only when both are non-empty. For example, Address "A"
        /// and City "B" give "A, B". A null Address with City "B" gives "B", because null plus a
        /// string is just that string.
        /// </summary>
        public string AddressDescOne {
            get {
                string textDesc = Address;
                if (!String.IsNullOrEmpty(City)) {
                    if (!String.IsNullOrEmpty(textDesc)) {
                        textDesc += ", ";
                    }
                    textDesc += City;
                }
                return textDesc;
            }
        }

        public string AddressDescTwo {
            get {
                // No empty checks here: a null PostalCode and a null City give a single space.
                var textDesc = PostalCode + " " + City;
                return textDesc;
            }
        }

        private void SetMapPin () {
            // Exactly 0,0 is taken to mean no position, so MapPin stays null and callers must
            // allow for that.
            if (Lat == 0 && Lng == 0) {
                return;
            }
            MapPin = new Pin {
                Label = Description,
                Address = AddressDescOne,
                Location = new Location(Lat, Lng)
            };
        }

        public static MerchantItem FromJObject (JObject JItem) {
            var newitem = new MerchantItem {
                Code = (string)JItem["Codice"],
                Description = (string)JItem["Descrizione"],
                Address = (string)JItem["Indirizzo"],
                PostalCode = (string)JItem["CAP"],
                City = (string)JItem["Citta"],
                Province = (string)JItem["Provincia"],
                Lat = (float)JItem["GPSLat"],
                Lng = (float)JItem["GPSLong"]
            };
            // Must come after the initializer, since the pin reads the fields just set.
            newitem.SetMapPin();
            return newitem;
        }

        public static List<MerchantItem> FromJArray (JArray JItems) {
            List<MerchantItem> items = new List<MerchantItem>();
            foreach (JObject JItem in JItems) {
                items.Add(FromJObject(JItem));
            }
            return items;
        }
    }
}
