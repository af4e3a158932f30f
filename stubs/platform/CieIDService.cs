// Device stand-in for net10.0 (the Android CieIDService/CieIDActivity pair and the CIE card SDK):
// it presents the PIN to the CIE sign-in at setURL and hands the answer to the app as CieIDActivity does.
using com.albedex.velmevex.Services;

namespace com.albedex.velmevex.mobile.Platforms
{
    public class CieIDService : ICieID
    {
        static readonly HttpClient http = new HttpClient();

        public string setURL { get; set; }

        public string PinCie { get; set; }

        public void Start() => _ = ReadCard(setURL, PinCie);

        static async Task ReadCard(string url, string pin)
        {
            string answer;
            bool success;
            try
            {
                var separator = url.Contains('?') ? "&" : "?";
                using var response = await http.GetAsync(url + separator + "pin=" + Uri.EscapeDataString(pin ?? ""));
                answer = (await response.Content.ReadAsStringAsync()).Trim();
                success = response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                answer = ex.Message;
                success = false;
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                var app = Application.Current as App;
                if (success)
                    app.UrlArrivedNavigation(answer);
                else
                    app.CieErrorNavigation(answer);
            });
        }
    }
}
