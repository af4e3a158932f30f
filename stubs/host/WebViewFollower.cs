// The headless host that plays the phone for the app on net10.0: the web view's loading (redirect hops, links).
using System.Net;
using System.Text.RegularExpressions;

namespace Headless;

/// <summary>
/// Loads a WebView's source with HttpClient (no auto redirect) and raises the WebView's Navigating event for the
/// first URL and each redirect hop, like the Android handler does. A cancelled Navigating (e.Cancel) stops the load.
/// </summary>
public sealed class WebViewFollower
{
    private readonly HttpClient _http = new(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true });
    public Dictionary<IWebView, string> Html { get; } = new();   // last loaded document per WebView
    public Dictionary<IWebView, string> Url { get; } = new();    // its address

    internal async void OnSource(IWebView webView)
    {
        switch (((WebView)webView).Source)
        {
            case HtmlWebViewSource h: Html[webView] = h.Html; Url[webView] = h.BaseUrl; Console.WriteLine($"[web] html {h.Html?.Length ?? 0} chars"); break;
            case UrlWebViewSource u when u.Url != null: await Follow(webView, u.Url); break;
        }
    }

    public async Task Follow(IWebView webView, string url, WebNavigationEvent evt = WebNavigationEvent.NewPage)
    {
        for (int hop = 0; hop < 20; hop++)
        {
            Console.WriteLine($"[web] -> {url}");
            if (webView.Navigating(evt, url)) { Console.WriteLine("[web] cancelled by the app"); return; }
            if (!url.StartsWith("http://") && !url.StartsWith("https://")) { webView.Navigated(evt, url, WebNavigationResult.Failure); return; }
            HttpResponseMessage resp;
            try { resp = await _http.GetAsync(url); }
            catch (Exception ex) { Console.WriteLine("[web] failed: " + ex.Message); webView.Navigated(evt, url, WebNavigationResult.Failure); return; }
            if ((int)resp.StatusCode is >= 300 and < 400 && resp.Headers.Location is { } loc)
            {
                url = loc.IsAbsoluteUri ? loc.OriginalString : new Uri(new Uri(url), loc).AbsoluteUri;   // as the server wrote it
                continue;
            }
            var type = resp.Content.Headers.ContentType?.MediaType ?? "text/html";
            if (!type.StartsWith("text/") && !type.Contains("html") && !type.Contains("xml"))
            {   // a phone's web view hands files to the download manager and stays on its page
                Console.WriteLine($"[web] download {url} ({type}, {(await resp.Content.ReadAsByteArrayAsync()).Length} bytes)");
                return;
            }
            Html[webView] = await resp.Content.ReadAsStringAsync();
            Url[webView] = url;
            Console.WriteLine($"[web] loaded {url} ({(int)resp.StatusCode})");
            webView.Navigated(evt, url, resp.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure);
            return;
        }
    }

    /// <summary>The links (&lt;a href&gt;) of the loaded page: visible text and absolute address.</summary>
    public List<(string Text, string Href)> Links(IWebView webView)
    {
        var list = new List<(string, string)>();
        if (!Html.TryGetValue(webView, out var html) || html == null) return list;
        Url.TryGetValue(webView, out var baseUrl);
        foreach (Match m in Regex.Matches(html, "<a\\b[^>]*?href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
        {
            var href = WebUtility.HtmlDecode(m.Groups[1].Value);
            if (baseUrl != null && Uri.TryCreate(baseUrl, UriKind.Absolute, out var b) && !Uri.TryCreate(href, UriKind.Absolute, out _))
                href = new Uri(b, href).AbsoluteUri;
            list.Add((PlainText(m.Groups[2].Value), href));
        }
        return list;
    }

    public static string PlainText(string html)
    {
        var t = Regex.Replace(html ?? "", "<(script|style|head)[^>]*>.*?</\\1>|<[^>]+>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        return Regex.Replace(WebUtility.HtmlDecode(t), "\\s+", " ").Trim();
    }
}
