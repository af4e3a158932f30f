using System;
using System.Linq;
using System.Web;
using System.IO;
using System.Security.Cryptography;

namespace Albedex.TMAN.Web.TestSite
{
  public class TManIntegration
  {
    /// <summary>
    /// Ottiene il link da inserire in un iframe per portare l'utente nel supporto self di TMAN.
    /// </summary>
    /// <param name="contextId">Identifiativo del contesto KE (Cliente)</param>
    /// <param name="UserGUID">Identificativo univoco dell'utente</param>
    /// <param name="UserFirstname">Nome dell'utente</param>
    /// <param name="UserLastname">Cognome dell'utente</param>
    /// <param name="UserEmail">Email dell'utente</param>
    /// <param name="mobileApp">VALORE: VelmeVex</param>
    public static string GetSupportLink(string BaseUrl, string contextID, string UserGUID, string UserFirstname, string UserLastname, string UserEmail, string mobileApp)
    {
      string SecuredString = SecurityHelper.GetEncodedString("cID=" + contextID + "&uGUID=" + UserGUID + "&uMail=" + UserEmail + "&uFName=" + UserFirstname + "&uLName=" + UserLastname + "&MobileApp=" + mobileApp);
      return BaseUrl + "/_PlugIns/Support?k=" + HttpUtility.UrlEncode(SecuredString);
    }
        /// <summary>
        /// Ottiene il plugin genericoo
        /// </summary>
        /// <param name="contextId">Identifiativo del contesto KE (Cliente)</param>
        /// <param name="UserGUID">Identificativo univoco dell'utente</param>
        /// <param name="UserFirstname">Nome dell'utente</param>
        /// <param name="UserLastname">Cognome dell'utente</param>
        /// <param name="UserEmail">Email dell'utente</param>
        public static string GetPlugIn(string BaseUrl, string contextID, string UserGUID, string UserFirstname, string UserLastname, string UserEmail)
        {
            string SecuredString = SecurityHelper.GetEncodedString("cID=" + contextID + "&uGUID=" + UserGUID + "&uMail=" + UserEmail + "&uFName=" + UserFirstname + "&uLName=" + UserLastname);
            return "<script id=\"tman-snippet\" src=\"" + BaseUrl + "/_PlugIns/Support?k=" + HttpUtility.UrlEncode(SecuredString) + "\"></script>";
        }

        /// <summary>
        /// Ottiene la pagina del plugin mobile su Test Site
        /// </summary>
        /// <param name="contextId">Identifiativo del contesto KE (Cliente)</param>
        /// <param name="UserGUID">Identificativo univoco dell'utente</param>
        /// <param name="UserFirstname">Nome dell'utente</param>
        /// <param name="UserLastname">Cognome dell'utente</param>
        /// <param name="UserEmail">Email dell'utente</param>
        public static string GetPlugInMobile(string BaseUrl, string contextID, string UserGUID, string UserFirstname, string UserLastname, string UserEmail)
        {
            string SecuredString = SecurityHelper.GetEncodedString("cID=" + contextID + "&uGUID=" + UserGUID + "&uMail=" + UserEmail + "&uFName=" + UserFirstname + "&uLName=" + UserLastname + "&MobileApp=VelmeVex");
            return BaseUrl + "/TestKB?k=" + HttpUtility.UrlEncode(SecuredString) + "&sysSource=";
        }

        /// <summary>
        /// Creazione del bottone invii
        /// </summary>
        /// <param name="contextId">Identifiativo del contesto KE (Cliente)</param>
        /// <param name="UserGUID">Identificativo univoco dell'utente</param>
        /// <param name="UserEmail">Email dell'utente</param> 
        /// <param name="targetID">ID dell'evento da cercare</param>
        public static string GetButtonLoginAccess(string BaseUrl, string contextID, string UserEmail, string targetID, string classStyle)
        {

            string secKey = "<SECURITY_KEY_PLACEHOLDER>";
            string secSalt = "<SECURITY_SALT_PLACEHOLDER>"; ;

            string Parameters = SecurityHelper.EncryptQueryString("cID=" + contextID + "&uMail=" + UserEmail + "&targetID=" + targetID + "&classStyle=" + classStyle, secKey, secSalt);
            return "<script id=\"tman-button\" src=\"" + BaseUrl + "/_PlugIns/Panel?k=" + Parameters + "\"></script>";
        }
  }

  public static class SecurityHelper
  {
    /// <summary>
    /// Codifica una stringa attraverosl'algoritmo Base64
    /// </summary>
    /// <param name="inputString"></param>
    /// <returns></returns>
    public static string GetEncodedString(string inputString)
    {
      byte[] bytesToEncode = System.Text.Encoding.UTF8.GetBytes(inputString);
      return Convert.ToBase64String(bytesToEncode);
    }

    /// <summary>
    /// Decodifica una stringa in codifica Base64
    /// </summary>
    /// <param name="inputString"></param>
    /// <returns></returns>
    public static string GetDecodedString(string inputString)
    {
      byte[] encodedDataAsBytes = Convert.FromBase64String(inputString);
      return System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
    }

    /// <summary>
    /// Cifra una stringa in codifica RijndaelManaged
    /// </summary>
    /// <param name="inputText"></param>
    /// <returns></returns>
    public static string EncryptQueryString(string inputText, string key, string salt)
    {
      byte[] clearBytes = System.Text.Encoding.UTF8.GetBytes(inputText);
      using (RijndaelManaged encryptor = new RijndaelManaged())
      {
        PasswordDeriveBytes pdb = new PasswordDeriveBytes(System.Text.Encoding.ASCII.GetBytes(key), System.Text.Encoding.ASCII.GetBytes(salt));

        using (ICryptoTransform cryptoTransform = encryptor.CreateEncryptor(pdb.GetBytes(32), pdb.GetBytes(16)))
        {
          using (MemoryStream memoryStream = new MemoryStream())
          {
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
            {
              cryptoStream.Write(clearBytes, 0, clearBytes.Length);
              cryptoStream.FlushFinalBlock();

              return HttpUtility.UrlEncode(Convert.ToBase64String(memoryStream.ToArray()));
            }
          }
        }
      }
    }

    /// <summary>
    /// Decripta una stringa in codifica RijndaelManaged
    /// </summary>
    /// <param name="inputText"></param>
    /// <returns></returns>
    public static string DecryptQueryString(string inputText, string key, string salt)
    {
      byte[] cryptedBytes = Convert.FromBase64String(inputText);
      PasswordDeriveBytes pdb = new PasswordDeriveBytes(System.Text.Encoding.ASCII.GetBytes(key), System.Text.Encoding.ASCII.GetBytes(salt));
      using (RijndaelManaged encryptor = new RijndaelManaged())
      {
        using (ICryptoTransform cryptoTransform = encryptor.CreateDecryptor(pdb.GetBytes(32), pdb.GetBytes(16)))
        {
          using (MemoryStream memoryStream = new MemoryStream(cryptedBytes))
          {
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read))
            {
              byte[] decryptedBytes = new byte[cryptedBytes.Length];
              int totalRead = 0;
              int read;
              while ((read = cryptoStream.Read(decryptedBytes, totalRead, decryptedBytes.Length - totalRead)) > 0)
                totalRead += read;

              return System.Text.Encoding.UTF8.GetString(decryptedBytes, 0, totalRead);
            }
          }
        }
      }
    }
  }
}
