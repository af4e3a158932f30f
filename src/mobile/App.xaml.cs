using com.albedex.daylunch.Core;
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Views;

namespace com.albedex.velmevex.mobile
{
    public partial class App : Application
    {
        /// <summary>Analytics are sent only once the user has agreed to them.</summary>
        public static bool MatomoAvailable { get; set; }

        /// <summary>The navigation stack pages push onto: the dashboard's detail once it is open.</summary>
        public static NavigationPage NavigationPage { get; set; }

        /// <summary>Opens or closes the dashboard's side menu.</summary>
        public static bool MenuIsPresented
        {
            set
            {
                if (Current?.MainPage is FlyoutPage dashboard)
                    dashboard.IsPresented = value;
            }
        }

        public event ComunicaAppV5MessageArrivedEventHandler ComunicaAppV5MessageArrived;
        public event CIEAuthArrivedEventHandler CIEAuthArrived;
        public event CIEErrorEventHandler CIEError;
        public event DelegatoAccessoUpdateSelezionatoEventHandler DelegatoAccessoUpdateSelezionato;
        public event DelegatoAccessoDeleteSelezionatoEventHandler DelegatoAccessoDeleteSelezionato;

        public App()
        {
            InitializeComponent();

            EndPointManager.URLGetInstance().DemoApp = PreferencesHelper.GetValue("DemoAPP") == true.ToString();
            if (EndPointManager.URLGetInstance().DemoApp)
                EndPointManager.URLGetInstance().EndPoint = EndPointManager.URLDEMO;
            if (!Preferences.ContainsKey("DEVICE_GUID"))
                Preferences.Set("DEVICE_GUID", Guid.NewGuid().ToString());

            if (LoginData.Exists)
                OpenDashboard();
            else
                MainPage = new NavigationPage(new LoginPage(true));
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!Preferences.ContainsKey("privacy_policy"))
                MainPage.Navigation.PushModalAsync(new Views.PrivacyPolicy.PrivacyPolicy());
            else if (Preferences.Get("privacy_policy", "") == "1")
                MauiProgram.StartMatomo();
        }

        /// <summary>A velmevexv5:// link, from the web views or from the OS, goes to the login page.</summary>
        public void ParseAndPerformNavigation(string url)
        {
            MainThread.BeginInvokeOnMainThread(() => ComunicaAppV5MessageArrived?.Invoke(url));
        }

        public void UrlArrivedNavigation(string url)
        {
            MainThread.BeginInvokeOnMainThread(() => CIEAuthArrived?.Invoke(url));
        }

        public void CieErrorNavigation(string message)
        {
            MainThread.BeginInvokeOnMainThread(() => CIEError?.Invoke(message));
        }

        public void UpdateDelegatoAccesso(HTTP.DelegatoAccesso delegatoAccesso)
        {
            DelegatoAccessoUpdateSelezionato?.Invoke(delegatoAccesso);
        }

        public void DeleteDelegatoAccesso(HTTP.DelegatoAccesso delegatoAccesso)
        {
            DelegatoAccessoDeleteSelezionato?.Invoke(delegatoAccesso);
        }

        /// <summary>
        /// The dashboard: the side menu and, as detail, the stack that starts from the home page.
        /// A user who has not yet accepted the privacy policy sees it first; the policy page comes
        /// back here once it is accepted.
        /// </summary>
        public void OpenDashboard()
        {
            var current = MainPage?.Navigation.NavigationStack.LastOrDefault();
            if (APPWorkSpace.UserConfig?.PolicySubscribed == false && current != null && current is not PolicyPage)
            {
                MainPage.Navigation.PushAsync(new PolicyPage(true));
                return;
            }

            NavigationPage = new NavigationPage(new DashboardHomePage());
            MainPage = new DashboardPage { Flyout = new DashboardMenuPage(), Detail = NavigationPage };
        }

        /// <summary>After a digital-identity sign-in: the users linked to the identity.</summary>
        public void OpenUsersPage()
        {
            NavigationPage = new NavigationPage(new ChoiceOfAssociatedSpidUsers());
            MainPage = NavigationPage;
        }

        public void Logout(bool panelVisibility)
        {
            APPWorkSpace.Logout();
            NavigationPage = null;
            MainPage = new NavigationPage(new LoginPage(panelVisibility));
        }
    }
}
