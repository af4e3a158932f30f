namespace com.albedex.velmevex.Entities
{
    /// <summary>
    /// Enumerazione dei tipi di mansione, adempimento preso in carico da Agenzia
    /// </summary>
    public enum TipoDichiarazione
    {
        /// <summary>
        /// D730 is 0 and Welfare is 1. Adding a member before them shifts these values.
        /// </summary>
        D730,
        Welfare
    }
}
