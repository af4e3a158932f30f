/*
 * Implements ICieID on Android by launching CieIDActivity from the application context.
 */
using Android.App;
using Android.Content;

namespace com.albedex.velmevex.mobile.Platforms
{
    public class CieIDService : com.albedex.velmevex.Services.ICieID
    {
        public string setURL { get; set; }

        public string PinCie { get; set; }


        public void Start()
        {
            // Richiama la CieIDActivity invocando il relativo intent

            Android.Content.Context context = Android.App.Application.Context;
            Intent intent = new Intent(context, typeof(CieIDActivity));
            // These values are copied into the activity's statics before launch because the
            // activity reads them in OnResume.
            CieIDActivity.setURL = setURL;
            CieIDActivity.PinCie = PinCie;

            // The application context is not an activity, so Android needs NewTask to start one
            // from it.
            intent.SetFlags(ActivityFlags.NewTask);

            context.StartActivity(intent);
        }
    }
}
