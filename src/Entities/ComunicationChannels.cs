/*
 * Enumerates two communication channels for messages: SMS and MAIL.
 */
namespace com.albedex.velmevex.Entities
{
    public enum ComunicationChannels
    {
        SMS,
        MAIL
    }
}
