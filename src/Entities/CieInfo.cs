/*
 * Plain holder of an on/off flag and a URL; IsActive starts false.
 */
namespace com.albedex.velmevex.Entities
{
    public class CieInfo
    {
        public bool IsActive { get; set; } = false;
        public string Url { get; set; }
    }
}
