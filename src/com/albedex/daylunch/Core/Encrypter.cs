using System.Security.Cryptography;
using System.Text;

namespace com.albedex.daylunch.Core
{
    /// <summary>
    /// Reversible encryption of the preference values: AES with a key derived from the given text;
    /// the random IV is stored in front of the cipher text, all in Base64.
    /// </summary>
    public static class Encrypter
    {
        public static string Encrypt(string value, string key)
        {
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
            return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }

        public static string Decrypt(string value, string key)
        {
            byte[] data = Convert.FromBase64String(value);
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }
    }
}
