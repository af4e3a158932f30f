/*
 * Enumerates two app management modes: Consultation and Cancellation.
 */
namespace com.albedex.velmevex.Entities
{
    public enum AppManagementModes
    {
        Consultation,
        Cancellation       
    }
}
