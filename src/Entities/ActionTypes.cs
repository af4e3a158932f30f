/*
 * Enumerates two action kinds: URL and INT.
 */
namespace com.albedex.velmevex.Entities
{
    public enum ActionTypes
    {
        URL,
        INT
    }
}
