/*
 * Shows a web view for an identity-card sign-in flow, and hands control to a card-reading service
 * or to the app's own navigation when the site asks for it. Callers set the static URLToOpen and
 * PinCie before pushing the page, and the first OnAppearing loads URLToOpen. While the page is
 * shown it follows the application's auth and error events, and an arriving auth URL replaces the
 * web view source once. Navigating checks every URL and cancels the ones the page handles itself.
 */
using com.albedex.velmevex.mobile;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.Services;

namespace com.albedex.velmevex.Views;

public partial class CIEWebPage : ContentPage
{
    private TapGestureRecognizer imgBack_tap = new ();
    private TapGestureRecognizer lblTitle_Tap = new ();
    /// <summary>
    /// OnAppearing runs again each time the page reappears, so this flag stops URLToOpen from being
    /// reloaded over the site's current state.
    /// </summary>
    private bool pFirstLoad = true;
    /// <summary>
    /// Only the first auth URL raised by the application is loaded, and later ones are ignored for
    /// the life of this instance.
    /// </summary>
    private bool pFirstLoadCIE = true;

    /// <summary>
    /// Static, so the value is shared by every instance and must be set before the page appears.
    /// </summary>
    public static string URLToOpen { get; set; }
    public static string PinCie;

    public CIEWebPage()
    {
        InitializeComponent();
        AttachEvents();
    }

    private void AttachEvents()
    {
        this.imgBack.GestureRecognizers.Add(imgBack_tap);
        this.imgBack_tap.Tapped += btnBack_Clicked;
        this.lblTitle.GestureRecognizers.Add(lblTitle_Tap);
        this.lblTitle_Tap.Tapped += LblTitle_Tap_Tapped;
        this.webViewMain.Navigating += this.WebViewMain_Navigating;
        this.webViewMain.Navigated += this.WebViewMain_Navigated;
        this.btnClose.Clicked += btnClose_Clicked;
    }

    private void LblTitle_Tap_Tapped(object? sender, TappedEventArgs e)
    {
        // Tapping the title reloads the current web content.
        this.webViewMain.Reload();
    }

    private async void App_CIEError(string MessageToShow)
    {
        // The alert is marshalled to the main thread so the handler can be raised from any thread.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            DisplayAlert("Errore", MessageToShow , "Ok");
        });

    }

    private void CIEAuthArrived(string url)
    {
        if (pFirstLoadCIE)
        {
            pFirstLoadCIE = false;
            this.webViewMain.Source = url;
        }
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        // Both close controls log a user action under a different control name and then pop this
        // page.
        HonestlyticsManager.RegisterEvent("CIEWebPage", "btnClose", UserEventType.user_action);
        Navigation.PopAsync();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The application-wide events are followed only while the page is shown, so a closed page
        // is not kept alive by them and no longer reacts.
        App app = (App)Application.Current;
        app.CIEAuthArrived += CIEAuthArrived;
        app.CIEError += App_CIEError;
        if (pFirstLoad)
        {
            pFirstLoad = false;
            this.webViewMain.Source = URLToOpen;
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        App app = (App)Application.Current;
        app.CIEAuthArrived -= CIEAuthArrived;
        app.CIEError -= App_CIEError;
    }

    private void WebViewMain_Navigated(object? sender, WebNavigatedEventArgs e)
    {
        Console.WriteLine("*** NAVIGATED  : " + e.Url);
    }

    private void WebViewMain_Navigating(object? sender, WebNavigatingEventArgs e)
    {
        Console.WriteLine("*** NAVIGATING : " + e.Url);
        // A URL containing "/OpenApp" is the site asking to open the app: navigation is cancelled
        // and the card-reading component gets the full URL and the stored PIN. Without
        // "OpenApp?nextUrl=" in it, the split yields one part and url is null.
        if (e.Url.Contains("/OpenApp"))
        {
            string url = e.Url.Split(new string[] { "OpenApp?nextUrl=" }, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(1);
            e.Cancel = true;
            // The service is resolved through the page's handler, so this needs the page to be
            // attached to a handler.
            var ciePlugin = this.Handler.MauiContext.Services.GetService<ICieID>();
            ciePlugin.setURL = e.Url;
            ciePlugin.PinCie = CIEWebPage.PinCie;
            ciePlugin.Start();
        }
        // URLs with the app's own scheme prefix go to the application's navigation parser instead
        // of the web view. Android pops the page before parsing, while iOS pops only after the
        // navigation is cancelled.
        if (e.Url.StartsWith("velmevexv5"))
        {
            Console.WriteLine("URL VELMEVEX: " + e.Url);
            if (DeviceInfo.Platform == DevicePlatform.Android)
                Navigation.PopAsync();
            App app = (App)Application.Current;
            app.ParseAndPerformNavigation(e.Url);
            e.Cancel = true;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                Navigation.PopAsync();
        }
    }

    private void btnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("CIEWebPage", "imgBack", UserEventType.user_action);
        Navigation.PopAsync();
    }
}
