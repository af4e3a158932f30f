/*
 * Reads password rules from one JSON object: a Base64 description decoded by
 * Helper.FromBase64ToUTF8, minimum and maximum lengths, and four required-character flags. No
 * checking of a password happens here.
 */
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;

namespace com.albedex.velmevex.Entities {
    public class PasswordConstraintsItem {
        public string Text { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public bool NumberRequired { get; set; }
        public bool SpecialCharRequired { get; set; }
        public bool UpperCaseRequired { get; set; }
        public bool LowerCaseRequired { get; set; }

        public static PasswordConstraintsItem FromJObject (JObject JItem) {
            var newItem = new PasswordConstraintsItem {
                Text = Helper.FromBase64ToUTF8((string)JItem["Text"]),
                MinLength = (int)JItem["MinLenght"],
                MaxLength = (int)JItem["MaxLenght"],
                NumberRequired = (bool)JItem["NumberRequired"],
                SpecialCharRequired = (bool)JItem["SpecialCharRequired"],
                UpperCaseRequired = (bool)JItem["UpperCaseRequired"],
                LowerCaseRequired = (bool)JItem["LowerCaseRequired"]
            };
            return newItem;
        }
    }
}
