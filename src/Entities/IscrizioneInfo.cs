/*
 * Plain settings holder with a main enabled flag, a link, a redirect string and four more enabled
 * flags; it has no logic.
 */
namespace com.albedex.velmevex.Entities {
    public class IscrizioneInfo {
        public bool IscrizioneAbilitata { get; set; }
        public string IscrizioneLink { get; set; }
        public string IscrizioneRedirectIdentitaDigitali { get; set; }
        public bool IscrizioneCredenzialiAbilitata { get; set; }
        public bool IscrizioneSpidAbilitata { get; set; }
        public bool IscrizioneMyIdAbilitata { get; set; }
        public bool IscrizioneCieAbilitata { get; set; }
    }
}
