using Newtonsoft.Json.Linq;
using SQLite;

namespace com.albedex.velmevex.Core
{
    /// <summary>
    /// A user saved on the device (table of the local database), or linked to the payer by the
    /// server. One row per user code: saving a user again replaces its row.
    /// </summary>
    public class UserLogin
    {
        [PrimaryKey]
        public string Username { get; set; }
        public string Password { get; set; }
        public string Fullname { get; set; }
        public string Token { get; set; }

        public static List<UserLogin> FromJArray(JArray JItems)
        {
            List<UserLogin> items = new List<UserLogin>();
            foreach (JObject JItem in JItems)
            {
                items.Add(new UserLogin
                {
                    Username = (string)JItem["CodiceUtente"],
                    Fullname = (string)JItem["NomeCompletoUtente"],
                    Token = (string)JItem["Bearer"]
                });
            }
            return items;
        }
    }
}
