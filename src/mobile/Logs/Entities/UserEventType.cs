/*
 * Kinds of logged user event; AddEvent sends the member's name as the tracked action name.
 */
namespace com.albedex.velmevex.mobile.Logs.Entities
{
    public enum UserEventType
    {
        user_action,
        pageView,
        close_view
    }
}
