/*
 * Shows a web page for signing up with a digital identity and steps in on its navigation. A
 * velmevexv5 link is cancelled and the rest of it is kept as a SAML token. The view then loads the
 * redirect address, and once that address has loaded, the token is passed to the page's
 * LoginWithSaml function. Links with a download query parameter, or ending in .docx or .pdf, are
 * also cancelled. They are fetched in code, then saved and opened through the IAccessFile service,
 * with the external browser used if the fetch fails. The back image moves back through web
 * history, or closes the page when there is none.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http; 
using System.Threading.Tasks;

namespace com.albedex.velmevex.mobile.Views.Iscrizione;

public partial class IscrizioneConIdentitaDigitaleWebView : ContentPage
{
    string _url;
    /// <summary>
    /// Token given by the caller; when not empty it replaces _saml at the redirect.
    /// </summary>
    string _samlFromAnotherPage;
    /// <summary>
    /// Token from the last velmevexv5 link; if none was seen, an empty string is posted instead.
    /// </summary>
    private string _saml;

    public IscrizioneInfo _iscrizioneInfo { get; set; }
    public IscrizioneConIdentitaDigitaleWebView(string url, IscrizioneInfo iscrizioneInfo, string saml = "")
    {
        InitializeComponent();
        AttachEvents();
        _iscrizioneInfo = iscrizioneInfo;
        _url = url;
        _samlFromAnotherPage = saml;
        webMain.Source = _url;
    }

    TapGestureRecognizer imgBack_tap = new TapGestureRecognizer();
    private void AttachEvents()
    {
        imgBack.GestureRecognizers.Add(imgBack_tap);
        imgBack_tap.Tapped += btnBack_Clicked;

        webMain.Navigating += webMain_Navigating;
        webMain.Navigated += webMain_Navigated;
        webMain.PropertyChanged += webMain_PropertyChanged;

        btnClose.Clicked += btnClose_Clicked;
    }
    private void webMain_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Keeps the back image visible only while the web view has history to return to.
        if (e.PropertyName == "CanGoBack")
        {
            imgBack.IsVisible = webMain.CanGoBack;
        }
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(this.GetType().Name, "btnClose", UserEventType.user_action);
        Navigation.PopAsync();
    }

    private void webMain_Navigated(object sender, WebNavigatedEventArgs e)
    {
        Console.WriteLine("*** NAVIGATED : " + e.Url);

        // The token is posted only once the page reaches the redirect address. That is when the
        // site's LoginWithSaml script is expected to be loaded. A token passed in by the caller
        // takes priority over one caught from a velmevexv5 link.
        if (e.Url == _iscrizioneInfo.IscrizioneRedirectIdentitaDigitali)
        {
            if (!string.IsNullOrEmpty(_samlFromAnotherPage))
            {
                _saml = _samlFromAnotherPage;
            }

            // Backslashes are doubled before quotes are escaped, so a'b becomes a\'b and stays one
            // JavaScript string literal; the other order would double the backslash added for the
            // quote.
            var escapedSaml = (_saml ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            webMain.EvaluateJavaScriptAsync("LoginWithSaml('" + escapedSaml + "');");
        }
    }

    void webMain_Navigating(object sender, WebNavigatingEventArgs e)
    {
        Console.WriteLine("*** NAVIGATING : " + e.Url);

        if (!e.Url.StartsWith("velmevexv5"))
        {

            Uri uri = new Uri(e.Url);
            var result = UriHelper.DecodeQueryParameters(uri);

            // Any URL carrying a download parameter is cancelled, but only the value "1" starts a
            // fetch.
            if(result.Keys.Contains("download"))
            {
                e.Cancel = true;

                if (result["download"] == "1")
                {
                    // The last path segment names the file, e.g. .../Certificato?download=1 is
                    // saved as Certificato.pdf.
                    var serviceName = uri.Segments.LastOrDefault();
                    DownloadFileStream(e, serviceName);
                }
            }
        }

        if(e.Url.EndsWith(".docx") || e.Url.EndsWith(".pdf"))
        {
            e.Cancel = true;
            DownloadFile(e);
        }

        if (e.Url.StartsWith("velmevexv5"))
        {
            _saml = e.Url.Replace("velmevexv5://", "");
            e.Cancel = true;

            var url = _iscrizioneInfo.IscrizioneRedirectIdentitaDigitali;
            webMain.Source = url;            
        }
    }

    
    /// <summary>
    /// Runs without being awaited by the navigating handler. Nothing happens if storage permission
    /// is refused, and a download error sends the URL to the external browser instead.
    /// </summary>
    private async void DownloadFileStream(WebNavigatingEventArgs e, string serviceName)
    { 
        var status=  await Permissions.RequestAsync<Permissions.StorageWrite>();

        if (status == PermissionStatus.Granted)
        {
            try
            {
                var fileContent = DownloadFileFromUrl(e.Url);
                if (fileContent.Length >0)
                {
                    // The .pdf extension is always added, so CreateFile looks up the PDF MIME type
                    // whatever the service returns.
                    var fileName = serviceName + ".pdf";
                    this.Handler.MauiContext.Services.GetService<IAccessFile>().CreateFile(fileName, fileContent);
                }
                else
                {
                    DisplayAlert("Avviso", "Non è stato possibile aprire l'allegato", "OK");
                }
            }
            catch(Exception ex)
            {
                await OpenBrowser(new Uri(e.Url));
            }            
        }
    }

    private async void DownloadFile(WebNavigatingEventArgs e)
    {
        var status = await Permissions.RequestAsync<Permissions.StorageWrite>();

        if (status == PermissionStatus.Granted)
        {
            try
            {
                var fileContent = DownloadFileFromUrl(e.Url);
                if (fileContent.Length > 0)
                {
                    // The text after the last slash becomes the file name, e.g. .../doc/modulo.pdf
                    // gives modulo.pdf.
                    var filename = Path.GetFileName(e.Url);

                    this.Handler.MauiContext.Services.GetService<IAccessFile>().CreateFile(filename, fileContent);
                }
                else
                {
                    DisplayAlert("Avviso", "Non è stato possibile aprire l'allegato", "OK");
                }
            }
            catch (Exception ex)
            {
                await OpenBrowser(new Uri(e.Url));
            }
        }
    }

    private async Task<IDictionary<string, string>> GetHeadersForUrl(string url)
    {
        try { 
            var client = new HttpClient(new HttpClientHandler() );
            var request = new HttpRequestMessage(HttpMethod.Head, new Uri(url));
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

            var headers = response.Headers.ToDictionary(h => h.Key, h => h.Value.FirstOrDefault());
            return headers;
        }
        catch(Exception ex)
        {
            return default;
        }       
    }

    /// <summary>
    /// Opens the URI in the system browser outside the app; any failure is silently ignored.
    /// </summary>
    public async Task OpenBrowser(Uri uri)
    {
        
        try { 
            await Browser.Default.OpenAsync(uri, BrowserLaunchMode.External);
        }
        catch (Exception ex)
        {
        }

    }        

    /// <summary>
    /// Fetches the URL synchronously and passes the body stream, with the length the server
    /// reports, to Utils.ReadFully.
    /// </summary>
    private byte[] DownloadFileFromUrl(string url)
    {     
        WebRequest request = WebRequest.Create(url);
        // Disposing the response closes its stream too, whether or not the read succeeds.
        using WebResponse response = request.GetResponse(); 

        return Utils.ReadFully(response.GetResponseStream(), response.ContentLength);       
    }
       
    #region Ciclo di vita

    protected override void OnAppearing()
    {
        
    }

    #endregion

    /// <summary>
    /// Goes back inside the web view while it has history, and only then leaves the page.
    /// </summary>
    void btnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(this.GetType().Name, "btnBack_Clicked", UserEventType.user_action);

        if (webMain.CanGoBack)
        {
            webMain.GoBack();
        }
        else
        {
            Navigation.PopAsync();
        }
    }
}
