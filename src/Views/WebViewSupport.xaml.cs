/*
 * Shows a web address in a WebView and handles a few special links while the user browses. The
 * address comes from the static URLToOpen and is loaded only on the first OnAppearing. The
 * Navigating handler downloads attachment links into the app cache, naming the file from the
 * Content-Disposition header, and opens it with the platform launcher. A URL containing
 * "closechatbot", the back image or the close button pops the page.
 */
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using System.Net;

namespace com.albedex.velmevex.Views;

public partial class WebViewSupport : ContentPage
{
    TapGestureRecognizer imgBack_tap = new TapGestureRecognizer();

    /// <summary>
    /// Static and shared by every instance, so it must be set before the page first appears.
    /// </summary>
    public static string URLToOpen;
    bool pFirstLoad;

    public WebViewSupport()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
        AttachEvents();

        // Makes later OnAppearing calls, such as on returning to this page, keep the current web
        // content instead of reloading URLToOpen.
        pFirstLoad = true;
    }
    #region EVENTS
    private void AttachEvents()
    {
        imgBack.GestureRecognizers.Add(imgBack_tap);
        imgBack_tap.Tapped += btnBack_Clicked;

        webViewMain.Navigating += WebViewMain_Navigating;
        webViewMain.Navigated += WebViewMain_Navigated;

        btnClose.Clicked += btnClose_Clicked;
    }



    private void btnClose_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("WebViewSupport", "btnClose", UserEventType.user_action);
        Navigation.PopAsync();
    }
    #endregion


    protected override void OnAppearing()
    {
        base.OnAppearing();
        if(pFirstLoad)
        {
            webViewMain.Source = URLToOpen;
            pFirstLoad = false;
        }
       
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Runs on every disappearance, not only when the page is popped.
        HomeMenuItem.isNavigating = false;
    }

    private void WebViewMain_Navigated(object sender, WebNavigatedEventArgs e)
    {
        System.Console.WriteLine("*** NAVIGATED  : " + e.Url);
    }

    private async void WebViewMain_Navigating(object sender, WebNavigatingEventArgs e)
    {
        System.Console.WriteLine("*** NAVIGATING : " + e.Url);
        // A plain substring test on the whole URL, so any host or query string containing this
        // path matches.
        if (e.Url.Contains("/Tickets/DownloadFileAttached"))
        {
            // scarico il file e lo apro
            using WebClient oWClient = new WebClient();
            byte[] bData;
            try
            {
                // Downloaded without blocking the UI thread; a failed download is reported, not thrown.
                bData = await oWClient.DownloadDataTaskAsync(e.Url);
            }
            catch (WebException)
            {
                await DisplayAlert("Attenzione", "Impossibile aprire il file", "Ok");
                return;
            }
            string sFilename = "";

            if (!string.IsNullOrEmpty(oWClient.ResponseHeaders["Content-Disposition"]) && oWClient.ResponseHeaders["Content-Disposition"].Contains("filename="))
            {
                // Takes everything after "filename=" and strips quotes; a header without that
                // token leaves the name empty, so nothing is saved.
                sFilename = oWClient.ResponseHeaders["Content-Disposition"].Substring(oWClient.ResponseHeaders["Content-Disposition"].IndexOf("filename=") + 9).Replace("\"", "");
            }

            string sCacheDir = Path.GetFullPath(FileSystem.CacheDirectory);
            // Header "attachment; filename=\"a.pdf\"; size=5" yields "a.pdf; size=5", and Split
            // keeps "a.pdf"; GetFileName drops directory parts, so "../a.pdf" becomes "a.pdf".
            var cachePath = Path.GetFullPath(Path.Combine(sCacheDir, Path.GetFileName(sFilename.Split(';')[0])));
            // The path must lie strictly inside the cache directory, so an empty name, which
            // resolves to the directory itself, returns here without writing or opening anything.
            if (!cachePath.StartsWith(Path.TrimEndingDirectorySeparator(sCacheDir) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                return;
            }
            File.WriteAllBytes(cachePath, bData);

            await Launcher.OpenAsync(new OpenFileRequest
            {
                File = new ReadOnlyFile(cachePath)
            });
        }

        // ToLower makes this match case-insensitive, and it is also checked after a download.
        if(e.Url.ToLower().Contains("closechatbot"))
        {
            Navigation.PopAsync();
        }
    }




    #region ACTIONS
    private void btnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("WebViewSupport", "imgBack", UserEventType.user_action);
        Navigation.PopAsync();
    }
    #endregion
}
