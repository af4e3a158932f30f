/*
 * Holds four string keys, each equal to its field name. They are non-readonly statics, so any code
 * can reassign them.
 */
namespace com.albedex.velmevex.Navigation
{
    public static class Messages
    {
        public static string Logout = "Logout";
        public static string Assistenza = "Assistenza";
        public static string AvvisiDipagamento = "AvvisiDipagamento";
        public static string NuovaIscrizione = "NuovaIscrizione";
    }
}
