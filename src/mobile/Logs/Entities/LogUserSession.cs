/*
 * Sends device and user-activity records to a Matomo tracker under a per-device identifier. The
 * constructor reads the device GUID from preferences into a static field that all instances share,
 * and opens an append-mode text file in the application-data folder; Dispose closes that file.
 * SaveVisitor and AddEvent each build a page-view item on the main thread and pass it to
 * TrackerMatomo, which stamps the user id and agent before sending.
 */
using CodeArt.MatomoTracking;
using CodeArt.MatomoTracking.Interfaces;
using CodeArt.MatomoTracking.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System;

namespace com.albedex.velmevex.mobile.Logs.Entities
{
    public class LogUserSession : IDisposable
    {
        private readonly IMatomoTracker _tracker;
        private StreamWriter _streamWriter;
        private static string _filePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private static string _deviceGUID;
        
        public LogUserSession(IMatomoTracker tracker)
        {
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));

            _deviceGUID = Preferences.Get("DEVICE_GUID", "");

            // The name joins the device GUID with a yyyyMMddHHmm stamp, so sessions created within
            // the same minute share one file and append to it.
            string fileName = Path.Combine(_filePath, _deviceGUID + "_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt");

            _streamWriter = new StreamWriter(fileName, true);
        }

        public async void SaveVisitor(string osName, string osVersion, string browserName,
            string browserVersion, string browserLanguage, string screenResolution, string deviceType)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Packs the seven device fields and the GUID into one semicolon-separated velmevex
                // URL; NewVisit true opens a new visit.
                PageViewTrackingItem newTrack = new PageViewTrackingItem()
                {
                    Url = $"velmevex://{osName};{osVersion};{browserName};{browserVersion};{browserLanguage};{screenResolution};{deviceType};{_deviceGUID};",
                    NewVisit = true,
                    ActionName = "saveVisitor",
                    PageViewID = "",
                    OverrideDateTime = DateTime.Now
                };

                await TrackerMatomo(newTrack);
            });
        }

        /// <summary>
        /// SaveVisitor and AddEvent both send through here, so every item carries the device GUID
        /// as user id and the app version in the user agent.
        /// </summary>
        public async Task TrackerMatomo(PageViewTrackingItem newTrack)
        {
            newTrack.UserID = _deviceGUID;

            newTrack.UserAgent = "VELMEVEX/" + AppInfo.VersionString;

            await _tracker.Track(newTrack);
        }
        static public string GetFilePath()
        {
            return _filePath;
        }

        public async void AddEvent(LogUserEvent newEvent)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // NewVisit false attaches the event to the current visit, and OverrideDateTime
                // records the event's own time rather than the send time.
                PageViewTrackingItem asyncTrack = new PageViewTrackingItem()
                {
                    Url = "velmevex://" + newEvent.IDView + ";" + newEvent.IDObject,
                    NewVisit = false,
                    ActionName = newEvent.EventType.ToString(), // IMPORTANTE: non deve essere vuoto, altrimenti fallisce il tracking
                    PageViewID = "",
                    OverrideDateTime = newEvent.EventDateTime
                };

                await TrackerMatomo(asyncTrack);
            });
        }

        public void Dispose()
        {
            _streamWriter.Close();
        }
    }
}
