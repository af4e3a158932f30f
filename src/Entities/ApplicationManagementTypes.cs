/*
 * Enumerates application management types: Prepaid, Postpaid and CentralTutor.
 */
namespace com.albedex.velmevex.Entities
{
    public enum ApplicationManagementTypes
    { 
        Prepaid,
        Postpaid,
        CentralTutor
    }
}
