namespace com.albedex.velmevex.Entities
{
    /// <summary>
    /// Specifies the record or object type.
    /// </summary>
    public enum RecordTypes
    {
        /// <summary>
        /// The record is not specified.
        /// </summary>
        None = -10,
        /// <summary>
        /// Polizza.
        /// </summary>
        P,
        /// <summary>
        /// Regolarizzazione.
        /// </summary>
        R,
        /// <summary>
        /// Sinistro.
        /// </summary>
        S,
        /// <summary>
        /// Preventivo.
        /// </summary>
        A,
        /// <summary>
        /// Preventivo disabilitato.
        /// </summary>
        N,
        /// <summary>
        /// Scadenza.
        /// </summary>
        C
    }
}
