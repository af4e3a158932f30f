namespace com.albedex.velmevex
{
    /// <summary>
    /// Opens the documents the server generates (statements, 730, welfare).
    /// </summary>
    public static class FileManager
    {
        /// <summary>
        /// Opens the document's address in the browser, which shows or downloads it. Any failure to
        /// launch the browser is swallowed.
        /// </summary>
        public static async Task OpenBrowser(string url)
        {
            try
            {
                await Browser.Default.OpenAsync(url, BrowserLaunchMode.External);
            }
            catch (Exception)
            {
            }
        }
    }
}
