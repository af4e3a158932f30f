/*
 * Enumerates an invoice's payment state: either Paid or Unpaid.
 */
namespace com.albedex.velmevex.Entities
{
    public enum InvoiceStatus
    { 
        Paid,
        Unpaid
    }
}
