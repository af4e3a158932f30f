/*
 * Contract for starting a CIE reading using a URL and PIN set beforehand.
 */
namespace com.albedex.velmevex.Services
{
    public interface ICieID
    {
        string setURL { get; set; }

        string PinCie { get; set; }

        void Start();
    }
}
