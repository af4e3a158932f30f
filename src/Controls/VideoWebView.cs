namespace com.albedex.velmevex.Controls
{
    /// <summary>
    /// The web view that plays the tutorial videos.
    /// </summary>
    public class VideoWebView : WebView
    {
    }
}
