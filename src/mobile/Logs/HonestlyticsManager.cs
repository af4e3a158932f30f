/*
 * Static entry point for usage analytics. It keeps one LogUserSession plus the device description
 * used to open it. Callers set the service provider with InitializeServices and the device fields
 * with InitializeData. InitializeNewSession then resolves a session through dependency injection
 * and reports the visitor. RegisterEvent forwards each user event to that session, first
 * rebuilding it when none exists, and does nothing while App.MatomoAvailable is false. Both
 * session methods swallow every exception, so analytics failures never reach callers.
 */
using com.albedex.velmevex.mobile.Logs.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;

namespace com.albedex.velmevex.mobile.Logs
{
    public static class HonestlyticsManager
    {
        // Sessione utente
        static private LogUserSession _userSession;

        // Informazioni utente
        static private string _osName;
        static private string _osVersion;
        static private string _browserName;
        static private string _browserVersion;
        static private string _browserLanguage;
        static private string _screenResolution;
        static private string _deviceType;

        // Informazioni ultimo utente aperto per gestire il cambio utente a runtime
        static private string _lastUserCode;
        static private string _lastDBName;

        private static string _honestlyticsEndPoint = "https://analytics.example/honestlytics.api/api/";

        private static IServiceProvider _serviceProvider;

        public static void InitializeServices(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public static void InitializeData(string osName, string osVersion, string browserName, string browserVersion, string browserLanguage, string screenResolution, string deviceType)
        {
            _osName = osName;
            _osVersion = osVersion;
            _browserName = browserName;
            _browserVersion = browserVersion;
            _browserLanguage = browserLanguage;
            _screenResolution = screenResolution;
            _deviceType = deviceType;
        }

        public static void InitializeNewSession()
        {
            try
            {
                // Risolvi la dipendenza tramite il service provider nativo
                if (_serviceProvider != null)
                {
                    // Each call replaces the stored session with whatever the provider returns;
                    // GetService yields null when the type is not registered, which leads to the
                    // log line below.
                    _userSession = _serviceProvider.GetService<LogUserSession>();

                    if (_userSession != null)
                    {
                        // Device fields that InitializeData has not yet set are passed on as null.
                        _userSession.SaveVisitor(_osName, _osVersion, _browserName, _browserVersion, _browserLanguage, _screenResolution, _deviceType);
                    }
                    else
                    {
                        Console.WriteLine("LogUserSession non è stato trovato nei servizi DI.");
                    }
                }
                else
                {
                    Console.WriteLine("IServiceProvider non è stato inizializzato.");
                }
            }
            catch (Exception)
            {
            }
        }

        public static void RegisterEvent(string idView, string idObject, UserEventType eventType)
        {
            try
            {
                // This check comes first, so no session is built while tracking is unavailable.
                if (!App.MatomoAvailable)
                {
                    return;
                }

                bool initializeNewSession = false;

                if (_userSession == null)
                {
                    // bisogna ricostruire la sessione in quanto Honestlytics ha riavviato il servizio e la sessione è andata perduta
                    initializeNewSession = true;
                }

                // Rebuilding the session also sends a fresh visitor record before this event.
                if (initializeNewSession)
                {
                    HonestlyticsManager.InitializeNewSession();
                }

                LogUserEvent evento = new LogUserEvent();

                evento.IDView = idView;
                if (!string.IsNullOrEmpty(_lastUserCode))
                {
                    // With user code U1 and database d1, view home becomes
                    // home?userCode=U1&dbName=d1.
                    evento.IDView += "?userCode=" + _lastUserCode + "&dbName=" + _lastDBName;
                }
                evento.IDObject = idObject;
                evento.EventType = eventType;
                evento.EventDateTime = DateTime.Now;

                // If the session still could not be resolved, this call throws and the empty catch
                // drops the event.
                _userSession.AddEvent(evento);
            }
            catch (Exception)
            {
            }
        }
    }
}
