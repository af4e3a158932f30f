namespace com.albedex.velmevex.HTTP
{
    /// <summary>
    /// ToString returns these single letters as they stand, so renaming a member changes any text
    /// built from it.
    /// </summary>
    public enum CancellationPurposes
    {
        d, //documento pagato
        s, //il sinistro sarà liquidato
        a, //polizza annullata
        b, //documento saldato con app.pagamenti
        x
    }
}
