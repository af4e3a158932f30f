using System.Text;

namespace com.albedex.velmevex.Core
{
    /// <summary>
    /// Base64 of UTF-8 text, the form of the credentials token "user|password|city|COMAPP".
    /// </summary>
    public static class ConvertManager
    {
        public static string ToBase64String(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string Base64Decode(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
