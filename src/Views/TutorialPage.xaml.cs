/*
 * Shows a tutorial in a web view. From the left menu it loads the given URL directly; otherwise it
 * passes that URL, encoded, as a query parameter to a video player page. Tapping the back image
 * steps back through the web view's history and leaves the page only once no history remains.
 */
using System;
using System.Web;

using com.albedex.velmevex.Core;
using com.albedex.velmevex.mobile.Logs;

using com.albedex.velmevex.Controls;
using Microsoft.Maui.Controls;

namespace com.albedex.velmevex.Views
{
    public partial class TutorialPage : ContentPage
    {
        readonly TapGestureRecognizer imgBack_tap = new TapGestureRecognizer();

        /// <summary>
        /// Set once in the constructor; it decides how the URL is loaded and whether leaving sends
        /// the video dialog message.
        /// </summary>
        bool _fromLeftMenu = false;

        public TutorialPage(string url, bool fromLeftMenu)
        {
            this.InitializeComponent();
            AttachEvents();

            _fromLeftMenu = fromLeftMenu;

            if (_fromLeftMenu)
            {
                webView.Source = url;
                // Navigation logging is attached only in the menu case, so player navigations are
                // not logged.
                webView.Navigating += webView_Navigating;
            }
            else
            {
                NavigateToPlayerVideo(url);
            }
        }

        private void AttachEvents()
        {
            imgBack.GestureRecognizers.Add(imgBack_tap);
            imgBack_tap.Tapped += btnBack_Clicked;
        }

        private void webView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            Console.WriteLine("*** NAVIGATING : " + e.Url);
        }

        void NavigateToPlayerVideo(string url)
        {
            // Encoding keeps the video URL's own "?" and "=" inside the urlVideo value; for
            // example, "a?b=1" becomes "a%3fb%3d1".
            string urlPlayer = APPWorkSpace.UrlPlayerVideo + "?urlVideo=" + HttpUtility.UrlEncode(url);
            webView.Source = urlPlayer;
        }

        void btnBack_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent("TutorialPage", "btnBack_Clicked", mobile.Logs.Entities.UserEventType.user_action);

            if (webView.CanGoBack)
            {
                webView.GoBack();
            }
            else
            {
                // PopAsync is not awaited, so the message below is sent before the pop finishes.
                Navigation.PopAsync();

                if (!_fromLeftMenu)
                {
                    MessagingCenter.Send<TutorialPage>(this, "PRESENT_VIDEO_DIALOG");
                }
            }

        }
    }
}
