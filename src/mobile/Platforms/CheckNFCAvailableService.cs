/*
 * Reports NFC support by asking Android for the default adapter of the application context; a null
 * adapter means the device has none.
 */
using Android.Nfc;
using com.albedex.velmevex.Services;
using Microsoft.Maui.ApplicationModel;
using Plugin.CurrentActivity;

namespace com.albedex.velmevex.mobile.Platforms
{
    public class CheckNFCAvailableService : ICheckNFCAvailable
    {
        public bool GetIsAvailable()
        {
            if (NfcAdapter.GetDefaultAdapter(Android.App.Application.Context) == null)
            {
                return false;
            }

            return true;
        }
    }
}
