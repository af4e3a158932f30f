/*
 * Enumerates the two user states: Attivo and Sospeso.
 */
namespace com.albedex.velmevex.Entities
{
    public enum UserStates
    { 
        Attivo,
        Sospeso
    }
}
