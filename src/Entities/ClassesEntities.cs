/*
 * Entity classes that hold the user's configuration, login, balance and profile data, each filled
 * by a static FromJObject method from a Newtonsoft JSON object. UserConfigItem.FromJObject is the
 * main entry point: it builds a UserItem and, when present, an InfoBalance through their own
 * FromJObject methods, and turns code strings into enums through private translators.
 * UserProfileItem keeps one flag per weekday, which IsValidDayOfWeek reads. IdP derives all its
 * image display flags from the single Img string.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using SQLite;
using Microsoft.Maui.Controls;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace com.albedex.velmevex.Entities
{
    /// <summary>
    /// Every derived property reads only Img. ShowImage and ShowLabel are exact opposites, so one
    /// of them is true for any Img: null or "" shows the label, and any other value shows the
    /// image.
    /// </summary>
    public class IdP       
    {
       
        public string Name { get; set; }       
      
        public string Url { get; set; }     
        
        public string Img { get; set; }
        
        public string ImgUrl { get; set; }
       
        /// <summary>
        /// Replace swaps every ".svg" in the string, not just the ending, so "a.svg" gives "a.png"
        /// and "x.svg.svg" gives "x.png.png"; a name without ".svg" comes back unchanged.
        /// </summary>
        public string ImgToPng
        {
            get
            {
                if (this.Img != null)
                {
                    return this.Img.Replace(".svg", ".png");
                }
                return null;
            }
        }
        /// <summary>
        /// EndsWith with a string argument is case-sensitive, so "logo.SVG" gives false. IsSVG and
        /// IsPNG can both be false, for example for "" or a ".jpg" name.
        /// </summary>
        public bool IsSVG
        {
            get
            {
                if (this.Img != null)
                {
                    return this.Img.EndsWith(".svg");
                }
                return false;
            }
        }
        public bool ShowImage
        {
            get
            {
                return !string.IsNullOrEmpty(this.Img);
            }
        }
        public bool ShowLabel
        {
            get
            {
                return string.IsNullOrEmpty(this.Img);
            }
        }
        /// <summary>
        /// Uses the same case-sensitive suffix test as IsSVG.
        /// </summary>
        public bool IsPNG
        {
            get
            {
                if (this.Img != null)
                {
                    return this.Img.EndsWith(".png");
                }
                return false;
            }
        }
    }

    public class UserConfigItem
    {
        public UserItem User { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public string DietCode { get; set; }

        public string UrlVideo { get; set; }

        public string UrlPlayerVideo { get; set; }

        public string DietName { get; set; }

        public UserStates State { get; set; }

        public string StateDescrizione { get; set; }

        /// <summary>
        /// TranslateUserState only ever yields Attivo or Sospeso, so false here means the Sospeso
        /// state.
        /// </summary>
        public bool IsStatoAttivo
        {
            get { return State == UserStates.Attivo; }
        }

        public double Balance { get; set; }

        public InfoBalance PostBalanceInfo { get; set; }

        public MovementPresenceItem TodayCancellation { get; set; }

        public ApplicationManagementTypes ApplicationManagementType { get; set; }

        public AppManagementModes AppMode { get; set; }

        public bool BookWhite { get; set; }

        public List<NewsItem> News { get; set; }
        
        public int NewsCount { get; set; }

        public int MerchantCount { get; set; }

        public bool ShowMenu { get; set; }

        public bool IsSupport { get; set; }

        public string ApiKey { get; set; }
        
        public List<CustomWidgetItem> CustomWidgets { get; set; }
        
        public ActionItem UrlRecharge { get; set; }

        public string MessageToShow { get; set; }

        public bool? PolicySubscribed { get; set; }

        public string PolicyURL { get; set; }

        /// <summary>
        /// The private setter means FromJObject is the only code that sets these two. They keep
        /// their defaults (false and null) unless the flag key is present and not JSON null.
        /// </summary>
        public bool VisualizzaSoloDietaUtenteComunicaMenu { get; private set; }

        public string DietaUtenteComunicaMenu { get; private set; }

        public bool IsPagoPa { set; get; }

        public string URLElencoAvvisiPagamento { set; get; }

        public string TestoBloccoAppNuova { get; set; }

        public string LinkAppNuovaAndroid { get; set; }

        public string LinkAppNuovaIOS { get; set; }

        public string TestoBloccoApp { get; set; }

        public string LinkAppAndroid { get; set; }

        public string LinkAppIOS { get; set; }

        public string VersioneAppAreaSchool { set; get; }

        public string VersioneAppVelmevex { set; get; }

        public string ServizioSaldo { get; set; }

        /// <summary>
        /// A space goes between the parts only when both are non-empty: Name "A" and Surname "B"
        /// give "A B", Name null and Surname "B" give "B", and an empty Surname returns Name
        /// unchanged, even when it is null.
        /// </summary>
        public string Fullname
        {
            get
            {
                string fullName = "";
                fullName = this.Name;
                if (!string.IsNullOrEmpty(this.Surname))
                {
                    if (!string.IsNullOrEmpty(fullName))
                    {
                        fullName += " ";
                    }
                    fullName += this.Surname;
                }
                return fullName;
            }
        }

        /// <summary>
        /// The non-nullable casts (Saldo, PrenotaBianco, NewsCount, EsercentiCount, ShowMenu) throw
        /// when their key is absent or null. DisdettaOdierna, CustomWidgets and PolicySubscribed
        /// have their Type read without a presence check, so those keys must exist, even if only as
        /// JSON null.
        /// </summary>
        public static UserConfigItem FromJObject(Newtonsoft.Json.Linq.JObject JItem)
        {
            UserConfigItem item = new UserConfigItem();
            // Get User
            item.User = UserItem.FromJObject((Newtonsoft.Json.Linq.JObject)JItem["User"]);
            // Get Name
            item.Name = (string)JItem["Nome"];
            // Get Surname
            item.Surname = (string)JItem["Cognome"];
            // GetDieta
            item.DietCode = (string)JItem["CodiceDieta"];
            item.DietName = (string)JItem["Dieta"];
            // Get Status
            item.State = TranslateUserState((string)JItem["Stato"]);
            item.StateDescrizione = (string)JItem["StatoDescrizione"];

            item.Balance = (double)JItem["Saldo"];
            // InfoSaldo is fully optional: it is checked both for absence and for JSON null, and
            // either case leaves PostBalanceInfo null.
            if (JItem["InfoSaldo"] != null
                && JItem["InfoSaldo"].Type != Newtonsoft.Json.Linq.JTokenType.Null)
            {
                item.PostBalanceInfo = InfoBalance.FromJObject((Newtonsoft.Json.Linq.JObject)JItem["InfoSaldo"]);
            }
            // GetDisdetta oggi
            if (JItem["DisdettaOdierna"].Type != Newtonsoft.Json.Linq.JTokenType.Null)
            {
                // JSON null leaves TodayCancellation null; callers must handle that instead of an
                // empty movement.
                item.TodayCancellation = MovementPresenceItem.FromJObject((Newtonsoft.Json.Linq.JObject)JItem["DisdettaOdierna"]);
             
            }

            item.ApplicationManagementType = TranslateManagementType((string)JItem["TipoGestione"]);

            item.AppMode = TranslateAppManagementMode((string)JItem["Mode"]);

            item.BookWhite = (bool)JItem["PrenotaBianco"];

            item.News = NewsItem.FromJArray((Newtonsoft.Json.Linq.JArray)JItem["News"]);

            item.NewsCount = (int)JItem["NewsCount"];

            item.MerchantCount = (int)JItem["EsercentiCount"];

            item.ShowMenu = (bool)JItem["ShowMenu"];

            item.ApiKey = (string)JItem["ApiKey"];
            
            // A JSON null leaves CustomWidgets null rather than an empty list.
            if (JItem["CustomWidgets"].Type != Newtonsoft.Json.Linq.JTokenType.Null)
            {
                item.CustomWidgets = CustomWidgetItem.FromJArray((Newtonsoft.Json.Linq.JArray)JItem["CustomWidgets"]);
            }

            item.UrlRecharge = ActionItem.FromJObject((Newtonsoft.Json.Linq.JObject)JItem["UrlRicarica"]);

            item.MessageToShow = (string)JItem["MessageToShow"];

            // A JSON null leaves PolicySubscribed as null, which keeps it distinct from an
            // explicit false.
            if (JItem["PolicySubscribed"].Type != Newtonsoft.Json.Linq.JTokenType.Null)
            {
                item.PolicySubscribed = (bool)JItem["PolicySubscribed"];
            }

            item.PolicyURL = (string)JItem["PolicyURL"];

            // DietaUtenteComunicaMenu is read only inside this branch, so it stays null whenever
            // the flag is missing, even if the response has the diet string.
            if (JItem["VisualizzaSoloDietaUtenteComunicaMenu"] != null &&
              JItem["VisualizzaSoloDietaUtenteComunicaMenu"].Type != Newtonsoft.Json.Linq.JTokenType.Null)
            {
                item.VisualizzaSoloDietaUtenteComunicaMenu = (bool)JItem["VisualizzaSoloDietaUtenteComunicaMenu"];

                item.DietaUtenteComunicaMenu = (string)JItem["DietaUtenteComunicaMenu"];
            }

            // The JObject indexer is case-sensitive, so the URL must come under the lowercase key
            // "urlElencoAvvisiPagamento"; it is read only when IsPagoPa is present and not null.
            if (JItem["IsPagoPa"] != null &&
                 JItem["IsPagoPa"].Type != Newtonsoft.Json.Linq.JTokenType.Null)
            {
                item.IsPagoPa = (bool)JItem["IsPagoPa"];

                item.URLElencoAvvisiPagamento = (string)JItem["urlElencoAvvisiPagamento"];
            }

            // The two "testo" keys start in lowercase, unlike the link keys. A missing key gives
            // null through the string cast instead of throwing.
            item.TestoBloccoAppNuova = (string)JItem["testoBloccoAppNuova"];

            item.LinkAppNuovaAndroid = (string)JItem["LinkAppNuovaAndroid"];

            item.LinkAppNuovaIOS = (string)JItem["LinkAppNuovaIOS"];

            item.TestoBloccoApp = (string)JItem["testoBloccoApp"];
            
            item.LinkAppIOS = (string)JItem["LinkAppIOS"];

            item.LinkAppAndroid = (string)JItem["LinkAppAndroid"];

            item.VersioneAppVelmevex = (string)JItem["VersioneAppVelmevex"];

            item.VersioneAppAreaSchool = (string)JItem["VersioneAppAreaSchool"];

            item.ServizioSaldo = (string)JItem["ServizioSaldo"];

            return item;
        }

        /// <summary>
        /// Only the exact string "A" gives Attivo; anything else, including "a" or "", gives
        /// Sospeso.
        /// </summary>
        private static UserStates TranslateUserState(string str)
        {
            var state = UserStates.Attivo;
            if (!str.Equals("A"))
            {
                state = UserStates.Sospeso;
            }
            return state;
        }

        /// <summary>
        /// "POST" maps to Postpaid and "T" to CentralTutor. Any other value, including "", falls
        /// back to Prepaid. The two checks cannot both match, so their order does not matter.
        /// </summary>
        private static ApplicationManagementTypes TranslateManagementType(string str)
        {
            var type = ApplicationManagementTypes.Prepaid;
            if (str.Equals("POST"))
            {
                type = ApplicationManagementTypes.Postpaid;
            }
            if (str.Equals("T"))
            {
                type = ApplicationManagementTypes.CentralTutor;
            }
            return type;
        }

        /// <summary>
        /// Only the exact string "DISDETTA" selects Cancellation; every other value means
        /// Consultation.
        /// </summary>
        private static AppManagementModes TranslateAppManagementMode(string str)
        {
            var mode = AppManagementModes.Consultation;
            if (str.Equals("DISDETTA"))
            {
                mode = AppManagementModes.Cancellation;
            }
            return mode;
        }
    }

    public class InfoBalance
    {
        public string Message { get; set; }
        public double Balance { get; set; }

        /// <summary>
        /// Message may be absent (it becomes null), but a missing or null Importo makes the double
        /// cast throw.
        /// </summary>
        public static InfoBalance FromJObject(Newtonsoft.Json.Linq.JObject JItem)
        {
            InfoBalance item = new InfoBalance();
            
            item.Message = (string)JItem["Message"];
            item.Balance = (double)JItem["Importo"];

            return item;
        }
    }

  
    public class UserItem
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public DateTime? ExpirePasswordDate { get; set; }

        public bool ExpirePassword { get; set; }

        public string FullName { get; set; }

        public int DataBaseID { get; set; }

        public string ClubCode { get; set; }

        public string SchoolCode { get; set; }

        public string ClassCode { get; set; }

        public static UserItem FromJObject(Newtonsoft.Json.Linq.JObject JItem)
        {
            UserItem item = new UserItem();
            item.UserName = (string)JItem["UserName"];
            // The legacy text field is parsed through DateUtilities.ParseGregorianCalendar, and an
            // empty string skips parsing. When ScadenzaPasswordDT is also usable, the block below
            // overwrites this value.
            if (JItem["ScadenzaPassword"] != null)
            {
                string scadenzaPassword = JItem["ScadenzaPassword"].ToString();

                if (!string.IsNullOrEmpty(scadenzaPassword))
                {
                    item.ExpirePasswordDate = DateUtilities.ParseGregorianCalendar(scadenzaPassword);
                }
            }

            if (JItem["ScadenzaPasswordDT"] != null &&
                JItem["ScadenzaPasswordDT"].Type != Newtonsoft.Json.Linq.JTokenType.Null)
            {
                // Only year, month and day are copied, so the time of day is dropped: a value at
                // 14:30 becomes midnight of the same day, with an unspecified DateTime kind.
                DateTime dt = (DateTime)JItem["ScadenzaPasswordDT"];
                GregorianCalendar gc = new GregorianCalendar();
                item.ExpirePasswordDate = new DateTime(dt.Year, dt.Month, dt.Day, gc);
            }
            // These bool and int casts require the keys to be present and non-null; the code
            // fields may be missing and then become null.
            item.ExpirePassword = (bool)JItem["PasswordScaduta"];
            item.FullName = (string)JItem["FullName"];
            item.DataBaseID = (int)JItem["DataBaseID"];
            item.ClubCode = (string)JItem["CodiceCircolo"];
            item.SchoolCode = (string)JItem["CodiceScuola"];
            item.ClassCode = (string)JItem["CodiceClasse"];
            return item;
        }
    }

    public class UserProfileItem
    {
        public int Code { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public string SchoolName { get; set; }
        public string ClassName { get; set; }
        public string DietCode { get; set; }
        public string Diet { get; set; }

        public bool Day1 { get; set; }
        public bool Day2 { get; set; }
        public bool Day3 { get; set; }
        public bool Day4 { get; set; }
        public bool Day5 { get; set; }
        public bool Day6 { get; set; }
        public bool Day7 { get; set; }

        public string TutorFullName { get; set; }
        public string TutorAddress { get; set; }
        public string TutorPostalCode { get; set; }
        public string TutorCity { get; set; }
        public string TutorPhone { get; set; }
        public string TutorMail { get; set; }

        public ActionItem ProfileURL { get; set; }

        /// <summary>
        /// Day1 to Day7 run from Monday to Sunday, unlike DayOfWeek, where Sunday is 0: Wednesday
        /// checks Day3 and Sunday checks Day7. A weekday whose flag is false returns false.
        /// </summary>
        public bool IsValidDayOfWeek(DayOfWeek dw)
        {
            if (dw == DayOfWeek.Monday)
            {
                if (this.Day1)
                {
                    return true;
                }
            }
            if (dw == DayOfWeek.Tuesday)
            {
                if (this.Day2)
                {
                    return true;
                }
            }
            if (dw == DayOfWeek.Wednesday)
            {
                if (this.Day3)
                {
                    return true;
                }
            }
            if (dw == DayOfWeek.Thursday)
            {
                if (this.Day4)
                {
                    return true;
                }
            }
            if (dw == DayOfWeek.Friday)
            {
                if (this.Day5)
                {
                    return true;
                }
            }
            if (dw == DayOfWeek.Saturday)
            {
                if (this.Day6)
                {
                    return true;
                }
            }
            if (dw == DayOfWeek.Sunday)
            {
                if (this.Day7)
                {
                    return true;
                }
            }
            return false;
        }

        public string TutorFullAddress
        {
            get
            {
                // Concatenation turns null parts into empty strings, so the result is never null:
                // with all three parts null it is a newline followed by a space.
                return this.TutorAddress + "\n" + this.TutorPostalCode + " " + this.TutorCity;
            }
        }

        public static UserProfileItem FromJObject(Newtonsoft.Json.Linq.JObject JItem)
        {
            UserProfileItem item = new UserProfileItem();
            // The profile code comes from the "UserName" key and must convert to an int, or the
            // cast throws.
            item.Code = (int)JItem["UserName"];
            item.FullName = (string)JItem["FullName"];
            // ToString is used here instead of a string cast, so a missing Nome or Cognome throws
            // NullReferenceException, and a non-string token is stored as its text form.
            item.FirstName = JItem["Nome"].ToString();
            item.LastName = JItem["Cognome"].ToString();
            item.SchoolName = (string)JItem["Scuola"];
            item.ClassName = (string)JItem["Classe"];
            item.DietCode = (string)JItem["CodiceDieta"];
            item.Diet = (string)JItem["Dieta"];

            // The JSON weekday abbreviations LU to DO fill Day1 (Monday) through Day7 (Sunday), in
            // the order IsValidDayOfWeek expects. Each must be a present, non-null boolean.
            item.Day1 = (bool)JItem["LU"];
            item.Day2 = (bool)JItem["MA"];
            item.Day3 = (bool)JItem["ME"];
            item.Day4 = (bool)JItem["GI"];
            item.Day5 = (bool)JItem["VE"];
            item.Day6 = (bool)JItem["SA"];
            item.Day7 = (bool)JItem["DO"];

            item.TutorFullName = (string)JItem["FullNameTutore"];
            item.TutorAddress = (string)JItem["Indirizzo"];
            item.TutorPostalCode = (string)JItem["CAP"];
            item.TutorCity = (string)JItem["Citta"];
            item.TutorPhone = (string)JItem["Cellulare"];
            item.TutorMail = (string)JItem["Email"];

            // UrlProfilo is passed on without a presence or null check, so how a missing link is
            // handled depends on ActionItem.FromJObject.
            item.ProfileURL = ActionItem.FromJObject((Newtonsoft.Json.Linq.JObject)JItem["UrlProfilo"]);

            return item;
        }
    }
}
