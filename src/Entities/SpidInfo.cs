/*
 * Settings holder with two flags, a button image and text, three URLs, and IdPElenco, a public
 * field rather than a property that starts as an empty list.
 */
namespace com.albedex.velmevex.Entities {
    public class SpidInfo {
        public bool isActive { get; set; }
        public bool isMyId { get; set; }
        public string imgButtonSpid { get; set; }
        public string textButtonSpid { get; set; }
        public string UrlMoreInfo { get; set; }
        public string UrlNoSpid { get; set; }
        public string UrlHelp { get; set; }
        public List<IdP> IdPElenco = new List<IdP>();
    }
}
