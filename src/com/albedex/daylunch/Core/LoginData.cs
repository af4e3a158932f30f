/*
 * Stores and restores one login (username, password, city code, token) through PreferencesHelper,
 * which encrypts each non-empty value before saving it. SetLoginData writes the keys, GetLoginData
 * reads them back, and ClearLoginData removes them. Exists reports whether a usable login is
 * stored. When username, token or cityCode is missing, it first copies the last user from the app
 * database into preferences and then checks again.
 */
using com.albedex.velmevex;
using com.albedex.velmevex.Core;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;

namespace com.albedex.daylunch.Core
{
    public class LoginData
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string CityCode { get; set; }
        public string Token { get; set; }

        #region Inizializzazione

        /// <summary>
        /// Returns the text before the first '|' of the decoded token. A token with no '|' gives
        /// the whole decoded text.
        /// </summary>
        public static string GetUserCodeFromBearerToken(string token)
        {
            return ConvertManager.Base64Decode(token).Split('|')[0];
        }


        /// <summary>
        /// Salva login
        /// </summary>
        public static void SetLoginData(string Username, string Password, string CityCode, string pToken, string isSpid)
        {
            PreferencesHelper.SetValue("username", Username);
            
            // An empty or null password leaves any previously stored password in place.
            if (!string.IsNullOrEmpty(Password))
                PreferencesHelper.SetValue("password", Password);
            
            PreferencesHelper.SetValue("cityCode", CityCode);
            PreferencesHelper.SetValue("token", pToken);
            PreferencesHelper.SetValue("spid", isSpid);
            
        }


        /// <summary>
        /// Dati utente
        /// </summary>
        public static LoginData GetLoginData()
        {

            return new LoginData
            {
                Username = PreferencesHelper.GetValue("username"),
                Password = PreferencesHelper.GetValue("password"),
                CityCode = PreferencesHelper.GetValue("cityCode"),
                Token = PreferencesHelper.GetValue("token"),
            };
        
        }

        public static void ClearLoginData()
        {
            PreferencesHelper.RemoveValue("username");
            PreferencesHelper.RemoveValue("password");
            PreferencesHelper.RemoveValue("cityCode");
            PreferencesHelper.RemoveValue("token");
        }

        /// <summary>
        /// Blocks on the database call with .Result instead of awaiting it.
        /// </summary>
        private static void checkUsers() 
        {
            // Read to the end before returning: Exists looks at the preferences right after.
            List<UserLogin> liUsers = APPWorkSpace.Database.GetUsers().Result;
            int numUsers = 0;
            if (liUsers != null && liUsers.Count > 0) 
            {
                numUsers = liUsers.Count;
                // Copies the last entry in the list, for example index 2 when there are 3 users.
                // It never sets cityCode.
                PreferencesHelper.SetValue("username", liUsers[numUsers - 1].Username);

                if (!string.IsNullOrEmpty(liUsers[numUsers - 1].Password))
                    PreferencesHelper.SetValue("password", liUsers[numUsers - 1].Password);

                PreferencesHelper.SetValue("token", liUsers[numUsers - 1].Token);
            }
        }


        public static bool Exists
        {
            get
            {
                if (!PreferencesHelper.ContainsKey("username") ||
                    !PreferencesHelper.ContainsKey("token") ||
                    !PreferencesHelper.ContainsKey("cityCode"))
                {
                    checkUsers();

                    // On this path a token alone counts as a login, or else a username together
                    // with a password. cityCode is not required here, unlike in the first check.
                    if (PreferencesHelper.ContainsKey("token"))
                        return true;

                    if (PreferencesHelper.ContainsKey("username") && PreferencesHelper.ContainsKey("password"))
                        return true;
                      

                    return false;
                }
                else
                    return true;
            }
        }


    

        #endregion
    }
}
