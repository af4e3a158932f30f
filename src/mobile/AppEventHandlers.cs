/*
 * Delegate signatures for app events: incoming message strings, a selected DelegatoAccesso to
 * update or delete, a CIE authentication URL, and a CIE error message to show.
 */
namespace com.albedex.velmevex.mobile
{
    public delegate void ComunicaAppV5MessageArrivedEventHandler(string message);
    public delegate void IdentitaDigitaleComunicaAppV5MessageArrivedEventHandler(string message);
    public delegate void DelegatoAccessoUpdateSelezionatoEventHandler(HTTP.DelegatoAccesso delegatoAccesso);
    public delegate void DelegatoAccessoDeleteSelezionatoEventHandler(HTTP.DelegatoAccesso delegatoAccesso);
    public delegate void CIEAuthArrivedEventHandler(string url);
    public delegate void CIEErrorEventHandler(string MessageToShow);
}
