/*
 * Holds one user interaction as HonestlyticsManager passes it to LogUserSession.AddEvent: the
 * view, the object, the event kind and when it happened.
 */
using com.albedex.velmevex.mobile.Logs.Entities;

namespace com.albedex.velmevex.mobile.Logs.Entities
{
    public class LogUserEvent
    {
        public string IDObject { get; set; }
        public string IDView { get; set; }
        public UserEventType EventType { get; set; } 
        public DateTime EventDateTime { get; set; }

        public LogUserEvent()
        {
        }
    }
}
