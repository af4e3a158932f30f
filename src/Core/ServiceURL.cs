/*
 * Builds the REST service addresses for the whole app. Each address is a computed property that
 * joins the current EndPoint with a path when it is read, so nothing is cached and no instance has
 * to be rebuilt after a change of EndPoint. The values are returned unencoded, and the
 * placeholders stay in place for the request to fill.
 */
namespace com.albedex.velmevex.Core
{
    /// <summary>
    /// The addresses of the REST services, each read from the current EndPoint (production or demo),
    /// so a switch of EndPoint applies to every later request. GET templates carry their own
    /// query names with {0}, {1} placeholders, filled in order from the request's Parameters.
    /// </summary>
    public class ServiceURL
    {
        /// <summary>
        /// Starts at EndPointManager.URL. The App constructor overwrites it with
        /// EndPointManager.URLDEMO when the stored "DemoAPP" preference is true.
        /// </summary>
        public string EndPoint { get; set; } = EndPointManager.URL;

        /// <summary>
        /// A flag only: setting it does not change EndPoint by itself, so the endpoint has to be
        /// switched separately.
        /// </summary>
        public bool DemoApp { get; set; }

        /// <summary>
        /// {0} is the search text.
        /// </summary>
        public string GetElencoComuni => EndPoint + "GetElencoComuni?src={0}";
        /// <summary>
        /// Carries a named {id} token rather than a numbered placeholder. It has to be replaced as
        /// text, because string.Format throws a FormatException on a non-numeric placeholder.
        /// </summary>
        public string GetInfoSpid => EndPoint + "GetInfoSpid/{id}";
        public string GetUserConfig => EndPoint + "GetUserConfig";
        public string GetUtentiAssociatiAPagante => EndPoint + "GetUtentiAssociatiAPagante";
        public string GetUtentiAssociatiPaganteDelegato => EndPoint + "GetUtentiAssociatiPaganteDelegato";
        public string GetPasswordConstraints => EndPoint + "GetPasswordConstraints";
        public string ChangePassword => EndPoint + "ChangePassword";
        public string ResetPassword => EndPoint + "ResetPassword";
        public string GetUserProfile => EndPoint + "GetUserProfile";
        public string GetDayMenu => EndPoint + "GetDayMenu?date={0}";
        public string GetDayMenuByDietId => EndPoint + "GetDayMenuByDietId";
        /// <summary>
        /// Two placeholders in order: {0} is the menu date and {1} is the dish id, so the request's
        /// Parameters must list the date first.
        /// </summary>
        public string GetDayMenuDetail => EndPoint + "GetDayMenuDetail?date={0}&piattoId={1}";
        /// <summary>
        /// {0} is the start of the range ("dal") and {1} is the end ("al").
        /// </summary>
        public string GetMovimentiPresenze => EndPoint + "GetMovimentiPresenze?dal={0}&al={1}";
        public string PostDisdetta => EndPoint + "PostDisdetta";
        public string GetStoricoOperazioni => EndPoint + "GetStoricoOperazioni";
        public string GetNews => EndPoint + "GetNews";
        public string GetComunicazioni => EndPoint + "GetComunicazioni";
        public string GetVideo => EndPoint + "GetVideo";
        public string GetEsercenti => EndPoint + "GetEsercenti";
        public string GetRicariche => EndPoint + "GetRicariche";
        public string GetFatture => EndPoint + "GetFatture";
        public string GetDettaglioFattura => EndPoint + "GetDettaglioFattura?codicefattura={0}";
        public string GetElencoSaldiServizi => EndPoint + "GetElencoSaldiServizi";
        public string GetAnniScolastici => EndPoint + "GetAnniScolastici";
        /// <summary>
        /// The upper-case "GET" is only in the property name; the path itself is
        /// "GetGeneraEstrattoConto", as for the 730 and welfare entries below.
        /// </summary>
        public string GETGeneraEstrattoConto => EndPoint + "GetGeneraEstrattoConto";
        public string GetSezione730 => EndPoint + "GetSezione730";
        public string GETGenera730 => EndPoint + "GetGenera730";
        public string GETGeneraWelfare => EndPoint + "GetGeneraWelfare";
        public string GetCFUtentePagante => EndPoint + "GetCFUtentePagante";
        public string GetCFUtentePaganteDetail => EndPoint + "GetCFUtentePaganteDetail";
        public string UpdateCFUtentePagante => EndPoint + "UpdateCFUtentePagante";
        public string GetDelegatiAccesso => EndPoint + "GetDelegatiAccesso";
        /// <summary>
        /// Ends with a slash because the delegate's identifier is appended to the path rather than
        /// passed as a query value.
        /// </summary>
        public string GetDetailDelegatoAccesso => EndPoint + "GetDetailDelegatoAccesso/";
        public string AddDelegatoAccesso => EndPoint + "AddDelegatoAccesso";
        public string UpdateDelegatoAccesso => EndPoint + "UpdateDelegatoAccesso";
        public string RemoveDelegatoAccesso => EndPoint + "RemoveDelegatoAccesso";
        public string GetProvince => EndPoint + "GetProvince";
        public string GetComuni => EndPoint + "GetComuni";
        public string GetNuovaIscrizioneInterna => EndPoint + "GetNuovaIscrizioneInterna";
    }
}
