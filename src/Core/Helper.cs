/*
 * Decodes Base64 text into a UTF-8 string; input that is not valid Base64 makes
 * Convert.FromBase64String throw.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace com.albedex.velmevex.Core
{
    public static class Helper
    {


        public static string FromBase64ToUTF8(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        
    }
}
