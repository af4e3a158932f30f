/*
 * Builds an action record from one JSON object: the ActionType text is matched by name to an
 * ActionTypes member, and Path and Target are copied as strings.
 */
using Newtonsoft.Json.Linq;
using System;

namespace com.albedex.velmevex.Entities
{
    public class ActionItem
    {
        public ActionTypes ActionType { get; set; }
        public string Path { get; set; }
        public string Target { get; set; }

        public static ActionItem FromJObject(JObject JItem)
        {
            // Enum.Parse throws if the text names no ActionTypes member, and a missing ActionType
            // key makes ToString fail before parsing.
            var Item = new ActionItem()
            {
                ActionType = (ActionTypes)Enum.Parse(typeof(ActionTypes), JItem["ActionType"].ToString()),
                Path = (string)JItem["Path"],
                Target = (string)JItem["Target"]
            };

            return Item;
        }
    }
}
