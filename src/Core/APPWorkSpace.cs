/*
 * Keeps app-wide session state in static members: login flags, feature switches, the current user
 * configuration, tokens and a lazily opened local SQLite store. Setting UserConfig to a new
 * non-null value raises OnUserConfigChanged. ConfirmToken reads UserConfig.User, so a
 * configuration must be set before it is called. ConfirmToken either flags a required password
 * change or passes the token to RestService. Logout resets the session, restores the production
 * endpoint and clears the stored users and login data.
 */
using System;
using SQLite;
using com.albedex.velmevex.DataTemplates;
using com.albedex.daylunch.Core;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.Core;
using System.Net.Http;
using com.albedex.velmevex.Entities;
using System.Collections.Generic;
using System.IO;
using Microsoft.Maui.Storage;

namespace com.albedex.velmevex.Core
{
    public static class APPWorkSpace
    {

        #region properties

        private static UserConfigItem pUserConfig = null;
        private static DBLocal database;

        public static event EventHandler OnUserConfigChanged;

        public static bool fromChangeUser { get; set; } = false;
        public static bool fromProfileUser { get; set; } = false;
        public static bool OpenUsersPage { get; set; } = false;
        public static bool PswAttivaSuPagante { get; set; } = false;
        public static bool AbilitaDichiarazioneWelfare { get; set; } = false;
        public static string UrlVideo { get; set; }
        public static string UrlPlayerVideo { get; set; }
        public static bool RinnoviIscrizioneAbilitati { get; set; } = false;
        public static string RinnoviIscrizioneLink { get; set; }
        public static List<VideoTutorial> Videos { get; set; }
        public static bool isFirstTime { get; set; } = true;
        public static bool fromDashboard { get; set; } = false;
        public static string TokenUserFirstLogged { get; set; } = null;

        // Variabile per gestire l'aggiunta dei delegati, fino a questo momento era gestita
        // attraverso UserConfig.User.profilo.AbilitaIscrizioneDelegati
        // che e' parte della libreria di Velmevex.

        public static bool AbilitaAggiuntaDelegati { get; set; } = false;
        public static bool CredenzialiAbilitate { get; set; } = false;
        public static bool NuovaIscrizioneInternaAbilitata { get; set; } = false;
        public static string LinkAgidDichiarazioneAccessibilita { get; set; }
        public static bool ActiveCIE { get; set; }
        public static bool ActiveSpid { get; set; }

        public static bool ActiveMyID { get; set; }

        public static bool DisabilitaDelegati { get; set; }

        public static DBLocal Database
        {
            get
            {
                if (database == null)
                {
                    // Created on first access and reused afterwards; the DBLocal constructor also
                    // creates the UserLogin table.
                    database = new DBLocal(FindDatabase("comunicadb_V1.db3"));
                }
                return database;
            }
        }

        /// <summary>
        /// Searches LocalApplicationData and all its subfolders for files named databaseName. It
        /// returns the first match whose path differs from the top-level comunicadb_V1.db3, and
        /// otherwise that top-level path. For example, if only the top-level copy exists, its path
        /// is returned.
        /// </summary>
        public static string FindDatabase(string databaseName)
        {
            string[] directorioDbs = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), databaseName, SearchOption.AllDirectories);
            for (int i = 0; i < directorioDbs.Length; i++)
            {
                if (Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "comunicadb_V1.db3") != directorioDbs[i])
                {
                    return directorioDbs[i];
                }
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "comunicadb_V1.db3");

        }


        public static UserConfigItem UserConfig
        {
            get
            {
                return pUserConfig;
            }

            set
            {
                // Assigning the same reference does nothing. Assigning null, as Logout does,
                // clears the configuration without raising the event.
                if (pUserConfig == value)
                    return;

                pUserConfig = value;
                if (pUserConfig != null)
                    OnUserConfigChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        public static string BearerToken { get; set; }

        public static string TMANBaseURL { get; set; }

        public static string TemporaryToken { get; set; }

        public static bool ChangePasswordByUsersList { get; set; } = false;

        public static bool Spid { get; set; }

        public static string pCityCode { get; set; }

        /// <summary>
        /// Dereferences UserConfig.User immediately, so UserConfig must already be set.
        /// </summary>
        public static void ConfirmToken(string tokenUsed)
        {

                DateTime? pDateExpireToken = UserConfig.User.ExpirePasswordDate;

            if (!Spid)
            {
                // For non-Spid logins, a missing or past expiry date means the password must be
                // changed, and the method stops here. The token is stored in BearerToken only if
                // that is empty, and it is never sent to RestService. For example, an expiry of
                // yesterday sets ChangePasswordByUsersList to true and returns.
                if (pDateExpireToken == null || DateUtilities.ConvertToGregorianCalendar(System.DateTime.Now) > pDateExpireToken)
                {
                    ChangePasswordByUsersList = true;
                    if (string.IsNullOrEmpty(BearerToken))
                    {
                        BearerToken = tokenUsed;
                    }
                    return;
                }
                else
                {
                    ChangePasswordByUsersList = false;

                }

                // Reached only when the password is still valid, so any temporary token is
                // discarded.
                TemporaryToken = null;

                // Remembers only the first token confirmed; later calls leave it unchanged.
                if (string.IsNullOrEmpty(TokenUserFirstLogged))
                    TokenUserFirstLogged = tokenUsed;

                RestService.GetInstance().SetBearerToken(tokenUsed);

            }
            else
            {
                // Spid logins skip the password expiry check entirely and go straight to setting
                // the token.
                if (string.IsNullOrEmpty(TokenUserFirstLogged))
                    TokenUserFirstLogged = tokenUsed;

                RestService.GetInstance().SetBearerToken(tokenUsed);
            }


        }

        /// <summary>
        /// Being async void, it cannot be awaited by callers. LoginData is cleared only after the
        /// database delete has completed.
        /// </summary>
        public static async void Logout()
        {
            
            Spid = false;
            UserConfig = null;
            BearerToken = null;
            com.albedex.daylunch.Core.PreferencesHelper.RemoveValue("DemoAPP");
            // Switches back to the production URL and turns demo mode off, in step with removing
            // the DemoAPP preference.
            EndPointManager.URLGetInstance().EndPoint = EndPointManager.URL;
            EndPointManager.URLGetInstance().DemoApp = false;
            await Database.ClearAll(); // cancello dal DB
            LoginData.ClearLoginData(); // cancello da preferenze
        }

        /// <summary>
        /// Reads the persisted city code from preferences under Login.CityCode; the pCityCode
        /// property is separate and is not touched here.
        /// </summary>
        public static string GetCityCode()
        {
            return PreferencesHelper.GetValue("Login.CityCode");
        }

        public static void SaveCityCode(string CityCode)
        {
            PreferencesHelper.SetValue("Login.CityCode", CityCode);
        }

        #endregion
    }


}
