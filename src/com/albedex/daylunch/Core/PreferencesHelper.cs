using Microsoft.Maui.Storage;
using System.Collections.Generic;

namespace com.albedex.daylunch.Core
{
    public static class PreferencesHelper
    {
        /// <summary>
        /// Key di cifratura sul file delle preference
        /// </summary>
        const string EncryptionKey = "<PREFERENCES_ENCRYPTION_KEY_PLACEHOLDER>";

        /// <summary>
        /// Apre le Preferences, salva il valore nel key
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public static void SetValue(string Key, string Value)
        {
            // Null and empty values are stored unencrypted, so GetValue returns them without
            // calling Decrypt.
            string mValue = Value;

            //Cifra la stringa
            if (!string.IsNullOrEmpty(mValue))
                mValue = Encrypter.Encrypt(mValue, EncryptionKey);
            
            Preferences.Set(Key, mValue);
        }

        /// <summary>
        /// Carica dalle preference la chiave con il valore passato
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static string GetValue(string Key)
        {
            // A missing key yields null. Any non-empty stored value is treated as ciphertext
            // written by SetValue.
            string tReturn = Preferences.Get(Key, (string)null);

            if (!string.IsNullOrEmpty(tReturn))
                return Encrypter.Decrypt(tReturn, EncryptionKey);
            else
                return tReturn;
        }

        /// <summary>
        /// Elimina il valore della chiave passata
        /// </summary>
        /// <param name="Key"></param>
        public static void RemoveValue(string Key)
        {
            Preferences.Remove(Key);
        }

    

        /// <summary>
        /// Stabilisce se il Preferences contiene questo Key
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static bool ContainsKey(string Key)
        {
            // Also true for a key saved with an empty value, so presence does not imply a usable
            // value.
            return Preferences.ContainsKey(Key);
        }
    }
}
