// Device stand-in for net10.0 (the Android class of the same name is in src/mobile/Platforms):
// says whether the phone has an NFC reader, a setting of the host that plays the phone (on by default).
using com.albedex.velmevex.Services;

namespace com.albedex.velmevex.mobile.Platforms
{
    public class CheckNFCAvailableService : ICheckNFCAvailable
    {
        public static bool DeviceHasNfc { get; set; } = true;

        public bool GetIsAvailable() => DeviceHasNfc;
    }
}
