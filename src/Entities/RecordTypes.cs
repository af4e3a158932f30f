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
        /// Presente: the meal is served.
        /// </summary>
        P,
        /// <summary>
        /// Disdetta giornaliera: the day's meal is cancelled.
        /// </summary>
        R,
        /// <summary>
        /// Servizio sospeso: the service is suspended from this day.
        /// </summary>
        S,
        /// <summary>
        /// Riattivazione: the service is reactivated from this day.
        /// </summary>
        A,
        /// <summary>
        /// Giorno di chiusura senza prenotazione.
        /// </summary>
        N,
        /// <summary>
        /// Giorno di chiusura con prenotazione.
        /// </summary>
        C
    }
}
