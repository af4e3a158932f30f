namespace com.albedex.velmevex.Core
{
    /// <summary>
    /// The reply to an account statement request: Detail holds the link of the generated
    /// document.
    /// </summary>
    public class EstrattoConto
    {
        public string Message { get; set; }
        public string MessageToShow { get; set; }
        public string Detail { get; set; }
    }
}
