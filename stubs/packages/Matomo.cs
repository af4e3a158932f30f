// Stand-in for the CodeArt.MatomoTracking analytics client (not served here): the tracker interface,
// the page-view hit, and one tracker that hands every hit to its listeners (the host prints it) instead of sending it.
using CodeArt.MatomoTracking.Interfaces;
using CodeArt.MatomoTracking.Models;

namespace CodeArt.MatomoTracking.Models
{
    public class PageViewTrackingItem
    {
        public string Url { get; set; }
        public bool NewVisit { get; set; }
        public string ActionName { get; set; }
        public string PageViewID { get; set; }
        public DateTime? OverrideDateTime { get; set; }
        public string UserID { get; set; }
        public string UserAgent { get; set; }
    }
}

namespace CodeArt.MatomoTracking.Interfaces
{
    public interface IMatomoTracker
    {
        Task Track(PageViewTrackingItem item);
    }
}

namespace CodeArt.MatomoTracking
{
    public class RecordingMatomoTracker : IMatomoTracker
    {
        public event Action<PageViewTrackingItem> Tracked;

        public Task Track(PageViewTrackingItem item)
        {
            Tracked?.Invoke(item);
            return Task.CompletedTask;
        }
    }
}
