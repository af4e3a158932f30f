/*
 * Contract that reports whether NFC is available on the device.
 */
namespace com.albedex.velmevex.Services
{
    public interface ICheckNFCAvailable
    {
        bool GetIsAvailable();
    }
}
