/*
 * Android activity that runs a CIE card authentication over NFC through the CieID SDK and hands
 * the outcome to the MAUI App. CieIDService stores the target URL and PIN in the static fields and
 * then launches the activity. OnCreate shows the reading layout, and OnResume starts the SDK and
 * NFC listening and applies the URL and PIN. SDK callbacks then update the on-screen text, or
 * close the activity through App.UrlArrivedNavigation on success or App.CieErrorNavigation on
 * failure.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using IT.Ipzs.Cieidsdk.Common;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace com.albedex.velmevex.mobile.Platforms
{
    /// <summary>
    /// The activity handles the listed configuration changes itself, so a rotation or layout change
    /// does not recreate it in the middle of a read.
    /// </summary>
    [Activity(Label = "CieIDActivity", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class CieIDActivity : Activity, ICallback
    {
        // Variabili Statiche per il setting generale
        // Viene impostato nella classe CieIDService che richiama l'activity in Start()

        public static string setURL;
        public static string PinCie;

        CieIDSdk CieIDSdk { get; set; }

        public void OnError(Java.Lang.Throwable error)
        {
            Console.WriteLine(error.ToString());

            (Microsoft.Maui.Controls.Application.Current as App).CieErrorNavigation(error.Message);
            
            this.Finish();
        }

        public void OnEvent(IT.Ipzs.Cieidsdk.Event.Event e)
        {
            Console.WriteLine(e.ToString());

            // Events are matched on their string form; when a tag is discovered, both subtitles of
            // the reading layout are rewritten on the main thread.
            if (e.ToString().Contains("ON_TAG_DISCOVERED"))
            {
                TextView subTitle1 = this.FindViewById<TextView>(Resource.Id.read_process_sub_title1);

                MainThread.BeginInvokeOnMainThread(() => {
                    subTitle1.Text = "Accesso in corso...";
                });

                TextView subTitle2 = this.FindViewById<TextView>(Resource.Id.read_process_sub_title2);

                MainThread.BeginInvokeOnMainThread(() => {
                    subTitle2.Text = "Trattieni la Carta in prossimità dello smartphone fino al termine dell'operazione";
                });
            }
            // Any event whose text contains ERROR or PIN goes to OnError with a fixed message, and
            // that message is what the user sees.
            if (e.ToString().Contains("ERROR") || e.ToString().Contains("PIN"))
            {
                OnError(new Java.Lang.Throwable("Errore nell'autenticazione, Riprovare"));
            }
        }

        public void OnSuccess(String url)
        {
           
            // NFC listening is stopped before the URL is passed on and the activity closes.
            CieIDSdk.StopNFCListening(this);

            (Microsoft.Maui.Controls.Application.Current as App).UrlArrivedNavigation(url);

            this.Finish();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.read_process_screen);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }

        /// <summary>
        /// This runs on every resume, so the SDK restarts and the static URL and PIN are read each
        /// time; CieIDService must set them before launching.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            /** Init di CieID SDK **/
            //richiamo dell'istanza di cie
            CieIDSdk = CieIDSdk.Instance;
            //inizialiczazione con param l'activity e la callblack che ne gestisce la risposta
            CieIDSdk.Start(this, this);

           // Start NFC listening
            CieIDSdk.StartNFCListening(this);


            CieIDSdk.EnableLog = true;

            // Set url
            CieIDSdk.SetUrl(setURL);

            // Pin Cie
            CieIDSdk.Pin = PinCie;
        }
    }
}
