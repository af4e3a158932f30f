/*
 * Turns JSON allergen records into AllergenItem objects. FromJArray walks the array and hands each
 * element to FromJObject. FromJObject reads the numeric Id, turns the Base64 Name into UTF-8 text
 * through Helper, and keeps the image field as it is.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.Entities
{
    public class AllergenItem
    {
        /*
            {"Id":0,
            "Name":"SW5xw7hhc3RhdG8gZGkgZ2x1dGluYSAobWVnbGlvIGZhcmluYSBkaSBmcnVtZW50byBvIHNpbWlsaSkoQSk=",
            "URI": "iVBORw0KGgoAAAANSUhEUgAAASwAAAC...
            }
        */
        public int ID { get; set; }

        public string Name { get; set; }

        public string ImageURI { get; set; }

        public static AllergenItem FromJObject(JObject JItem)
        {
            var Item = new AllergenItem()
            {
                ID = (int)JItem["Id"],
                Name = Helper.FromBase64ToUTF8(JItem["Name"].ToString()),
                // URI carries the image itself (Base64 PNG, as above), not text: it is kept as sent.
                ImageURI = JItem["URI"].ToString()
            };

            return Item;
        }

        public static List<AllergenItem> FromJArray(JArray JItems)
        {
            var list = new List<AllergenItem>();
            foreach (var JItem in JItems)
            {
                // The cast throws if an element is not a JSON object, so one bad element stops the
                // whole list from being built.
                var JObj = (JObject)JItem;
                list.Add(FromJObject(JObj));
            }
            return list;
        }
    }
}
