namespace com.albedex.velmevex.Core
{
    //gestione cambio DEMO o PROD da impostazioni chiosco
    public static class EndPointManager
    {
        static ServiceURL _serviceURL;
        /// <summary>
        /// This lazy singleton has no locking, so two threads calling it for the first time could
        /// create two instances.
        /// </summary>
        public static ServiceURL URLGetInstance()
        {
            if(_serviceURL == null)
            {
                _serviceURL = new ServiceURL();
            }
            return _serviceURL;
        }

        /// <summary>
        /// Logout resets the endpoint to this URL, and the demo URL is meant to be used only for
        /// paying demo accounts.
        /// </summary>
        public static string URL = "https://services.example/api/v5/"; //URI PRODUZIONE
        public static string URLDEMO = "https://demo.example/api/v5/"; //URI DEMO da usare solo se pagante demo

    }

}
