/*
 * Models one row of the home menu as a bindable item and carries out the action for that row when
 * it is tapped. Every settable display property raises PropertyChanged, and HeightRow is worked
 * out from DropDown. Tapping a row selects a branch by Name. A branch may log an analytics event,
 * send a MessagingCenter message, push a page, or start an HTTP request whose completion handler
 * then opens a page or the browser. Tapping the drop-down arrow flips DropDown, swaps the arrow
 * icon and broadcasts "UPDATE_LIST". The items share the static isNavigating flag and the app-wide
 * App.NavigationPage and App.MenuIsPresented.
 */
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.Views;
using System.ComponentModel;
using System.Windows.Input;
using Albedex.TMAN.Web.TestSite;
using com.albedex.velmevex.mobile.Logs.Entities;
using Microsoft.Maui.ApplicationModel;

namespace com.albedex.velmevex.Entities
{
    public class HomeMenuItem : INotifyPropertyChanged
    {
        /// <summary>
        /// _heightRow is overwritten by every read of HeightRow, so it only keeps the most recently
        /// computed value.
        /// </summary>
        private int _marginLeft;
        private int _heightRow;

        /// <summary>
        /// Static, so one flag is shared by every menu item. While it is true, a tap on Assistenza
        /// returns at once and does not start another profile request.
        /// </summary>
        public static bool isNavigating = false;

        public event PropertyChangedEventHandler? PropertyChanged;

        public string Name { get; set; }

        public string Title { get; set; }

        public string IconName { get; set; }

        /// <summary>
        /// The auto-property only stores the value. The public IconRow setter raises
        /// PropertyChanged on every assignment, even when the value has not changed.
        /// </summary>
        private string _iconRow { get; set; }
        public string IconRow
        {
            get
            {
                return _iconRow;
            }

            set
            {
                _iconRow = value;
                NotifyPropertyChanged("IconRow");
            }
        }

        private bool _dropDown { get; set; }
        public bool DropDown
        {
            get
            {
                return _dropDown;
            }

            set
            {
                _dropDown = value;
                NotifyPropertyChanged("DropDown");
                // HeightRow depends on DropDown, so bound row heights must be told to refresh
                // too.
                NotifyPropertyChanged("HeightRow");
            }
        }

        public int MarginLeft
        {
            get
            {
                return _marginLeft;
            }

            set
            {
                _marginLeft = value;
                NotifyPropertyChanged("MarginLeft");
            }
        }

        /// <summary>
        /// Derived from DropDown: 44 when expanded, 0 when collapsed. The getter always recomputes
        /// it, so a value given to the setter is replaced on the next read.
        /// </summary>
        public int HeightRow
        {
            get
            {
                if (DropDown == true)
                {
                    _heightRow = 44;
                }
                else
                {
                    _heightRow = 0;
                }
                    
                return _heightRow;
            }

            set
            {
                _heightRow = value;
                NotifyPropertyChanged("HeightRow");
            }
        }

        private bool _haveSeparator { get; set; }
        public bool HaveSeparator
        {
            get
            {
                return _haveSeparator;
            }

            set
            {
                _haveSeparator = value;
                NotifyPropertyChanged("HaveSeparator");
            }
        }


        public Type PageToOpen { get;  set; }

        public List<HomeMenuItem>? SubMenu { get; set; }


        public ICommand DropDownTapped { get; set; }

        public ICommand MenuRowTapped { get; set; }

        /// <summary>
        /// The commands are created here, so bound views have them before any tap. The initial
        /// right-arrow icon can be replaced afterwards by the object initializer in Create.
        /// </summary>
        public HomeMenuItem()
        {
            DropDownTapped = new Command(ExecuteDropDownTapped);
            MenuRowTapped = new Command(ExecuteMenuRowTapped);
            IconRow = "freccia_dx_blue.png";
        }


        /// <summary>
        /// Name is matched exactly and case-sensitively. Any name that is not listed falls to the
        /// default branch, which needs PageToOpen to be set. Most branches also close the menu by
        /// clearing App.MenuIsPresented.
        /// </summary>
        private void ExecuteMenuRowTapped(object obj)
        {
            switch(Name)
            {
                case "Saldi servizi":

                    HonestlyticsManager.RegisterEvent(nameof(DashboardMenuPage), "saldiServizi", UserEventType.user_action);

                    StartHTTPGetElencoSaldiServizi();

                    break;
                case "Pagamenti":

                    // Toggles the arrow icon without changing DropDown, so HeightRow keeps its
                    // value. Whatever else this row does is left to the listener of
                    // "PAGAMENTI_CLICKED".
                    if (IconRow == "freccia_bottom_blue.png")
                        IconRow = "freccia_dx_blue.png";
                    else
                        IconRow = "freccia_bottom_blue.png";

                    MessagingCenter.Send(this, "PAGAMENTI_CLICKED");

                    break;
                case "Dichiarazione Welfare":

                    HonestlyticsManager.RegisterEvent(nameof(DashboardMenuPage), "dichiarazioneWelfare", UserEventType.user_action);

                    App.NavigationPage.Navigation.PushAsync(new DichiarazionePage(TipoDichiarazione.Welfare));

                    App.MenuIsPresented = false;

                    break;

                case "Dichiarazione 730":

                    HonestlyticsManager.RegisterEvent(nameof(DashboardMenuPage), "730", UserEventType.user_action);

                    StartGetSezione730();

                    break;
                case "Logout":

                    MessagingCenter.Send(this, Navigation.Messages.Logout);

                    break;

                case "Privacy Policy":

                    HonestlyticsManager.RegisterEvent(nameof(DashboardMenuPage), "PrivacyPolicy", UserEventType.user_action);

                    App.NavigationPage.Navigation.PushModalAsync(new mobile.Views.PrivacyPolicy.PrivacyPolicy());

                    break;

                case "Assistenza":

                    if (isNavigating == true)
                    {
                        // Nothing follows the switch, so returning here has the same effect as
                        // breaking.
                        return;
                    }

                    App.MenuIsPresented = false;

                    // The flag is set before the profile request starts, so a second tap during
                    // the request is ignored.
                    isNavigating = true;
                    GoToWebSupport();

                    break;
                case "Video Tutorial":

                    HonestlyticsManager.RegisterEvent(nameof(DashboardMenuPage), "videoTutorial", UserEventType.user_action);

                    // The video request and the page push are independent. The tutorial page opens
                    // at once, without waiting for the GetVideo request to complete.
                    StartGetVideo();
                    OpenVideoPortaleGen();

                    break;
                case "Avvisi di pagamento":

                    MessagingCenter.Send(this, Navigation.Messages.AvvisiDipagamento);

                    App.MenuIsPresented = false;

                    break;

                case "Nuova Iscrizione":

                    HonestlyticsManager.RegisterEvent(nameof(DashboardMenuPage), "nuovaIscrizione", UserEventType.user_action);

                    MessagingCenter.Send(this, Navigation.Messages.Assistenza);

                    App.MenuIsPresented = false;
                    break;

                default:

                    // GetNewPage logs the event, then builds the page by reflection from
                    // PageToOpen.
                    App.NavigationPage.Navigation.PushAsync(GetNewPage());
                    App.MenuIsPresented = false;
                    break;
            }
        }

        /// <summary>
        /// The user profile is fetched first because the support link needs the first name, last
        /// name and tutor mail. Navigation happens in the completion handler, not here.
        /// </summary>
        private async void GoToWebSupport()
        {
            HTTPGetUserProfile request = new();
            request.OnComplete += userProfile_OnComplete;
            request.Execute();
            
        }

        private void userProfile_OnComplete(object sender, EventArgs e)
        {
            HTTPGetUserProfile request = (HTTPGetUserProfile)sender;
            var firstName = "";
            var lastName = "";
            var email = "";
            // The three empty-string initial values are replaced straight away. UserProfile must
            // be non-null by the time OnComplete fires.
            firstName = request.UserProfile.FirstName;
            lastName = request.UserProfile.LastName;
            email = request.UserProfile.TutorMail;

            // The link is stored in the static WebViewSupport.URLToOpen before the page is
            // created, so the new page can read it.
            WebViewSupport.URLToOpen = TManIntegration.GetSupportLink(Core.APPWorkSpace.TMANBaseURL, Core.APPWorkSpace.UserConfig.User.DataBaseID.ToString(), Core.APPWorkSpace.UserConfig.User.UserName, firstName, lastName, email, "VelmeVex");

            App.NavigationPage.Navigation.PushAsync(new WebViewSupport());
        }

        private void StartHTTPGetElencoSaldiServizi()
        {
            // Both OnComplete and OnError are attached before Execute, so neither outcome is
            // missed.
            HTTPGetElencoSaldiServizi request = new HTTPGetElencoSaldiServizi();

            request.OnComplete += requestElencoServizi_OnComplete;
            request.OnError += requestElencoServizi_OnError;
            request.Execute();
        }

        private void requestElencoServizi_OnError(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// async void, so any exception thrown here cannot reach a caller. A failure of
        /// Browser.OpenAsync is caught here and shown to the user.
        /// </summary>
        private async void requestElencoServizi_OnComplete(object sender, EventArgs e)
        {
            HTTPGetElencoSaldiServizi request = (HTTPGetElencoSaldiServizi)sender;

            try
            {
                // The bearer token is added as a "token" query parameter to the service URL. The
                // result opens in the system-preferred browser, outside the app's navigation
                // stack.
                await Browser.OpenAsync(request.Service.UrlDatiServizi + "?token=" + Core.APPWorkSpace.BearerToken, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Attenzione", "Errore generico", "ok");
            }
        }

        private void StartGetSezione730()
        {
            // The 730 declaration page is pushed only from OnComplete, so it always receives the
            // response from this request.
            HTTPGetSezione730 request = new HTTPGetSezione730();
            request.OnComplete += request_sezione730_OnComplete;
            request.OnError += request_sezione730_OnError;
            request.Execute();
        }

        private void request_sezione730_OnError(object sender, EventArgs e)
        {
            Application.Current.MainPage.DisplayAlert("Attenzione", "Errore generico", "ok");
        }

        private void request_sezione730_OnComplete(object sender, EventArgs e)
        {
            HTTPGetSezione730 request = (HTTPGetSezione730)sender;

            // request.ItemResponse is passed into the page. The menu is closed only after the push
            // has been started.
            App.NavigationPage.Navigation.PushAsync(new DichiarazionePage(TipoDichiarazione.D730, request.ItemResponse));

            App.MenuIsPresented = false;

        }

        private void OpenVideoPortaleGen()
        {
            // The video URL is built the same way as the balances URL, with "?token=" and the
            // current bearer token appended.
            App.NavigationPage!.Navigation.PushAsync(new TutorialPage(Core.APPWorkSpace.UrlVideo + "?token=" + Core.APPWorkSpace.BearerToken, true));
            App.MenuIsPresented = false;
        }
        private void StartGetVideo()
        {
            GetVideo request = new GetVideo();
            request.OnComplete += requestGetVideo_OnComplete;
            // Sezione must be set before Execute so that the request carries the section.
            request.Sezione = "generica";
            request.Execute();
        }

        private void requestGetVideo_OnComplete(object sender, EventArgs e)
        {
        }

        private void ExecuteDropDownTapped(object obj)
        {
            // The DropDown setter raises both DropDown and HeightRow, so the row height switches
            // between 44 and 0. For example, a collapsed row at 0 becomes 44.
            DropDown = !DropDown;

            if (DropDown == true)
                IconRow = "freccia_bottom_blue.png";
            else
                IconRow = "freccia_dx_blue.png";

            // Sent last, so listeners that receive the new DropDown value see the icon and height
            // already updated.
            MessagingCenter.Send(this, "UPDATE_LIST", DropDown);
        }

        public static HomeMenuItem Create(string Name, string Title, string IconName, Type PageToOpen, bool haveSeparator = true,bool dropDown = true, int initialMargin=0, int heightRow= 44, string displayImage = "freccia_dx_blue.png" )
        {
            // DropDown is assigned before HeightRow. Because the getter recomputes the height,
            // the heightRow argument has no lasting effect. With dropDown at its default of true,
            // rows read as 44.
            return new HomeMenuItem() { Name = Name, Title = Title, IconName = IconName, PageToOpen = PageToOpen, HaveSeparator = haveSeparator, IconRow = displayImage , DropDown = dropDown, MarginLeft = initialMargin, HeightRow = heightRow};
        }

        public ContentPage GetNewPage()
        {
            // The event is logged under PageToOpen.Name before the instance is created, so it is
            // recorded even if creation then fails.
            HonestlyticsManager.RegisterEvent(nameof(DashboardMenuPage), PageToOpen.Name, UserEventType.user_action);

            // CreateInstance looks up the full type name in PageToOpen's own assembly and calls
            // its parameterless constructor. If that type is not a ContentPage, the cast throws
            // InvalidCastException.
            return (ContentPage)PageToOpen.Assembly.CreateInstance(PageToOpen.FullName!)!;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            // Checks for subscribers first, so with no handler attached a property change is a
            // no-op.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
