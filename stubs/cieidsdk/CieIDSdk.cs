// Stand-in for the CIE ID SDK binding (IT.Ipzs.Cieidsdk, not a public package), compiled only into the Android target:
// just the members CieIDActivity calls. It plays the card as the net10.0 device stand-in (stubs/platform/CieIDService.cs)
// does: once NFC listening has started, it presents the PIN to the URL that was set and calls back OnSuccess with the
// next address, or OnError with the server's message.
using Android.App;
using Android.OS;

namespace IT.Ipzs.Cieidsdk.Common
{
    public interface ICallback
    {
        void OnSuccess(string url);
        void OnError(Java.Lang.Throwable error);
        void OnEvent(Event.Event e);
    }

    public sealed class CieIDSdk
    {
        static readonly HttpClient http = new();
        ICallback callback;
        string url;
        bool listening;

        public static CieIDSdk Instance { get; } = new();

        public bool EnableLog { get; set; }

        public string Pin { get; set; }

        public void Start(Activity activity, ICallback callback) => this.callback = callback;

        public void SetUrl(string url) => this.url = url;

        /// <summary>The card is read after the caller's current UI work, so the URL and PIN it sets next are used.</summary>
        public void StartNFCListening(Activity activity)
        {
            listening = true;
            Post(() => { if (listening) _ = ReadCard(callback, url, Pin); });
        }

        public void StopNFCListening(Activity activity) => listening = false;

        async Task ReadCard(ICallback to, string at, string pin)
        {
            to.OnEvent(new Event.Event("ON_TAG_DISCOVERED"));
            string answer;
            bool success;
            try
            {
                var separator = at.Contains('?') ? "&" : "?";
                using var response = await http.GetAsync(at + separator + "pin=" + Uri.EscapeDataString(pin ?? ""));
                answer = (await response.Content.ReadAsStringAsync()).Trim();
                success = response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                answer = ex.Message;
                success = false;
            }
            if (EnableLog)
                Console.WriteLine($"CieIDSdk: {(success ? "next " : "error ")}{answer}");
            Post(() =>
            {
                if (success)
                    to.OnSuccess(answer);
                else
                    to.OnError(new Java.Lang.Throwable(answer));
            });
        }

        static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);
    }
}

namespace IT.Ipzs.Cieidsdk.Event
{
    /// <summary>An SDK event; its text is its name (ON_TAG_DISCOVERED...).</summary>
    public class Event
    {
        readonly string name;

        public Event(string name) => this.name = name;

        public override string ToString() => name;
    }
}
