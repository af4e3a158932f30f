/*
 * Side menu page that shows the user's full name and a list of menu entries chosen from workspace
 * flags and the user config. Menu actions arrive as MessagingCenter messages (logout, payment
 * advice, list update, payments toggle), and the workspace's config-changed event also triggers an
 * update. On a config change it updates the name, awaits a request for the user's support flag,
 * and then rebuilds the list. The payments submenu's open state lives in _pagamentiSottoMenu and
 * is passed into every rebuild, so it survives reappearing.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.Navigation;

namespace com.albedex.velmevex.Views;

public partial class DashboardMenuPage : ContentPage
{

    #region Members

    /// <summary>
    /// Attached to the name-edit label in AttachEvents; a tap opens the profile page.
    /// </summary>
    private TapGestureRecognizer lblEdit_tap = new TapGestureRecognizer();
    /// <summary>
    /// Cleared and refilled on every rebuild; this same instance becomes the ListView's
    /// ItemsSource.
    /// </summary>
    List<HomeMenuItem> pItems = new List<HomeMenuItem>();
    /// <summary>
    /// True while the payments submenu is expanded; only PAGAMENTI_CLICKED flips it.
    /// </summary>
    private bool _pagamentiSottoMenu;

    #endregion
    #region Methods

    public DashboardMenuPage()
    {
        InitializeComponent();
        AttachEvents();

        IconImageSource = "left_menu.png";

        // Each subscription passes null as the source, so a message from any HomeMenuItem is
        // handled.
        MessagingCenter.Subscribe<HomeMenuItem>(this, Messages.Logout, ((sender) =>
        {
            mobile.Logs.HonestlyticsManager.RegisterEvent("DashboardMenuPage", "menu_logout", UserEventType.user_action);
            PerformLogout();
        }), null);

        MessagingCenter.Subscribe<HomeMenuItem>(this, Messages.AvvisiDipagamento, ((sender) =>
        {
            mobile.Logs.HonestlyticsManager.RegisterEvent("DashboardMenuPage", "menu_avvisiDiPagamento", UserEventType.user_action);
            GoToPaymentAdvice();
        }), null);

        // The bool sets the submenu state for this rebuild only and is not stored. For example,
        // with the stored value false, UPDATE_LIST(true) shows the submenu open, and the next
        // PAGAMENTI_CLICKED flips the stored value to true, so the submenu stays open.
        MessagingCenter.Subscribe<HomeMenuItem, bool>(this, "UPDATE_LIST", (sender, startOpen) =>
        {
            MainThread.BeginInvokeOnMainThread(() => RefreshFunctions(startOpen));
        }, null);

        MessagingCenter.Subscribe<HomeMenuItem>(this, "PAGAMENTI_CLICKED", (sender) =>
        {
            mobile.Logs.HonestlyticsManager.RegisterEvent("DashboardMenuPage", "menu_pagamenti", UserEventType.user_action);
            // Toggle then rebuild: false becomes true and the submenu entries are inserted under
            // Pagamenti; clicking again removes them.
            _pagamentiSottoMenu = !_pagamentiSottoMenu;
            RefreshFunctions(_pagamentiSottoMenu);
        }, null);
    }

    private void AttachEvents()
    {
        // Called only from the constructor, so each handler is added once per page instance.
        lblFullNameEdit.GestureRecognizers.Add(lblEdit_tap);
        lblEdit_tap.Tapped += lblEdit_tap_Tapped;

        // The handler stays on the static workspace event until PerformLogout removes it.
        APPWorkSpace.OnUserConfigChanged += APPWorkSpace_OnConfigLoaded;
    }

    private void lblEdit_tap_Tapped(object sender, EventArgs e)
    {
        // The push is not awaited, so the menu is closed right after the navigation starts.
        mobile.App.NavigationPage.Navigation.PushAsync(new ProfilePage());
        mobile.App.MenuIsPresented = false;
    }
    private async void GoToPaymentAdvice()
    {
        try
        {
            // The bearer token is appended to the configured URL as a token query parameter. Any
            // exception from opening the browser is caught and ignored, so the user sees no
            // message.
            await Browser.Default.OpenAsync(APPWorkSpace.UserConfig.URLElencoAvvisiPagamento + "?token=" + APPWorkSpace.BearerToken, BrowserLaunchMode.SystemPreferred);
        }
        catch (Exception)
        {

        }
    }
    private async void PerformLogout()
    {
        // The dialog returns true only when "Sì" is chosen; "No" leaves everything in place.
        bool result = await DisplayAlert("Uscita applicazione", "Sei sicuro di voler uscire dall' applicazione?", "Sì", "No");
        if (result)
        {

            // The video dialog subscription and the config-changed handler are dropped before
            // logging out, so they cannot fire on (or keep alive) a page that is being torn down.
            MessagingCenter.Unsubscribe<TutorialPage>(this, "PRESENT_VIDEO_DIALOG");
            APPWorkSpace.OnUserConfigChanged -= APPWorkSpace_OnConfigLoaded;
            (Application.Current as mobile.App).Logout(false);



        }
    }

    /// <summary>
    /// The result is not returned; it reaches the config through the OnComplete handler below.
    /// </summary>
    private async Task StartHTTPGetTMANVelmevex()
    {
        HTTPGetTMANVelmevex request = new HTTPGetTMANVelmevex();

        request.cID = APPWorkSpace.UserConfig.User.DataBaseID.ToString();
        request.OnComplete += HTTPGetTMANVelmevex_OnComplete;
        await request.Execute();
    }

    private void HTTPGetTMANVelmevex_OnComplete(object sender, EventArgs e)
    {
        HTTPGetTMANVelmevex request = (HTTPGetTMANVelmevex)sender;

        // The flag is read by CreateMenuOptions to decide whether to add the Assistenza entry.
        APPWorkSpace.UserConfig.IsSupport = request.IsSupport;
    }

    /// <summary>
    /// The list is rebuilt each time the page appears, using the stored submenu state.
    /// </summary>
    protected override async void OnAppearing()
    {

        UpdateUI();
        RefreshFunctions(_pagamentiSottoMenu);
    }



    private async void APPWorkSpace_OnConfigLoaded(object sender, EventArgs e)
    {

        UpdateUI();
        // Awaited before the rebuild below, so the rebuild comes after the support request.
        await StartHTTPGetTMANVelmevex();


        // The config-changed event can be raised off the main thread, so the rebuild is posted to it.
        MainThread.BeginInvokeOnMainThread(() => RefreshFunctions(_pagamentiSottoMenu));
    }

    private void UpdateUI()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // The config may still be null when the page first appears; the label is then left
            // unchanged.
            if (APPWorkSpace.UserConfig != null)
            {
                lblFullName.Text = APPWorkSpace.UserConfig.Fullname;
            }
        });
    }



    /// <summary>
    /// With no user config, the list holds only the Logout entry.
    /// </summary>
    private async void RefreshFunctions(bool pagamentiSottoMenu)
    {

        // ItemsSource is cleared before pItems is emptied, so the ListView is not bound to the
        // list while its contents change.
        lstMenu.ItemsSource = null;
        pItems.Clear();

        if (APPWorkSpace.UserConfig != null)
        {
            lblFullName.Text = APPWorkSpace.UserConfig.Fullname;
            CreateMenuOptions(pagamentiSottoMenu);
        }

        // Logout is added last on every rebuild, whatever the config. Its page type is null, and
        // it is handled through the Logout message rather than by navigation.
        pItems.Add(HomeMenuItem.Create("Logout", "Logout", "logout.png", null, true, true, displayImage: "freccia_dx_blue.png"));
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // The ListView is set to null and then to the same list again, because assigning the
            // same instance would not count as a property change and the view would not rebind.
            lstMenu.ItemsSource = null;
            lstMenu.ItemsSource = pItems;
        });
    }

    /// <summary>
    /// Entries are appended in display order. Submenu entries take initialMargin 15 to indent them
    /// under Pagamenti. For example, with the submenu open, IsPagoPa true and welfare off, six
    /// indented entries follow Pagamenti.
    /// </summary>
    private void CreateMenuOptions(bool pagamentiSottoMenu)
    {
        pItems.Add(HomeMenuItem.Create("Profilo", "Profilo", "profilo.png", typeof(ProfilePage), true, true, displayImage: "freccia_dx_blue.png"));
        // The delegates entry is added when this flag is true.
        if (APPWorkSpace.DisabilitaDelegati)
        {
            pItems.Add(HomeMenuItem.Create("Delegati Accessi", "Delegati Accessi", "lista_utenti.png", typeof(DelegatesPage), true, true, displayImage: "freccia_dx_blue.png"));
        }
        if (APPWorkSpace.RinnoviIscrizioneAbilitati || APPWorkSpace.NuovaIscrizioneInternaAbilitata)
        {
            pItems.Add(HomeMenuItem.Create("Iscrizioni", "Iscrizioni", "profilo.png", typeof(IscrizioniPage), true, true, displayImage: "freccia_dx_blue.png"));
        }
        pItems.Add(HomeMenuItem.Create("Calendario", "Calendario", "calendario.png", typeof(CalendarPage), true, true, displayImage: "freccia_dx_blue.png"));

        // UserConfig is not null here because RefreshFunctions checks it before calling this
        // method.
        if (APPWorkSpace.UserConfig.AppMode == AppManagementModes.Cancellation)
        {
            pItems.Add(HomeMenuItem.Create("Storico operazioni", "Storico operazioni", "storico.png", typeof(OperationsHistoryPage), true, true, displayImage: "freccia_dx_blue.png"));
        }

        // The arrow on Pagamenti points down while the submenu is open and right while it is
        // closed.
        var displayImage = "freccia_dx_blue.png";
        if (pagamentiSottoMenu)
        {
            displayImage = "freccia_bottom_blue.png";
        }

        pItems.Add(HomeMenuItem.Create("Pagamenti", "Pagamenti", "pagamenti.png", typeof(PaymentsPage), true, true, displayImage: displayImage));

        if (pagamentiSottoMenu)
        {
            pItems.Add(HomeMenuItem.Create("Ricariche", "Ricariche", "pagamenti.png", typeof(PaymentsPage), true, true, initialMargin: 15, displayImage: "freccia_dx_blue.png"));

            if (APPWorkSpace.UserConfig.IsPagoPa)
            {
                pItems.Add(HomeMenuItem.Create("Avvisi di pagamento", "Avvisi di pagamento da pagare", "pagamenti.png", null, true, true, initialMargin: 15, displayImage: "freccia_dx_blue.png"));
            }

            pItems.Add(HomeMenuItem.Create("Saldi servizi", "Saldi servizi", "pagamenti.png", typeof(SaldiServiziPage), true, true, initialMargin: 15, displayImage: "freccia_dx_blue.png"));
            pItems.Add(HomeMenuItem.Create("Estratto conto", "Estratto conto", "pagamenti.png", typeof(EstrattoContoPage), true, true, initialMargin: 15, displayImage: "freccia_dx_blue.png"));
            pItems.Add(HomeMenuItem.Create("Dichiarazione 730", "Dichiarazione 730", "pagamenti.png", null, true, true, initialMargin: 15, displayImage: "freccia_dx_blue.png"));
            if (APPWorkSpace.AbilitaDichiarazioneWelfare)
            {
                pItems.Add(HomeMenuItem.Create("Dichiarazione Welfare", "Dichiarazione Welfare", "pagamenti.png", null, true, true, initialMargin: 15, displayImage: "freccia_dx_blue.png"));
            }
            pItems.Add(HomeMenuItem.Create("Esercenti", "Esercenti", "esercenti.png", typeof(MerchantsPage), false, true, initialMargin: 15, displayImage: "freccia_dx_blue.png"));
        }

        if ((APPWorkSpace.UserConfig.ShowMenu))
        {
            pItems.Add(HomeMenuItem.Create("Menù", "Menù", "menu.png", typeof(MenuPage), true, true, displayImage: "freccia_dx_blue.png"));
        }
        pItems.Add(HomeMenuItem.Create("Lista utenti", "Lista utenti", "lista_utenti.png", typeof(UsersPage), true, true, displayImage: "freccia_dx_blue.png"));
        pItems.Add(HomeMenuItem.Create("News", "News", "news.png", typeof(NewsPage), true, true, displayImage: "freccia_dx_blue.png"));
        pItems.Add(HomeMenuItem.Create("Comunicazioni", "Comunicazioni", "comunicazioni.png", typeof(CommunicationsPage), true, true, displayImage: "freccia_dx_blue.png"));
        pItems.Add(HomeMenuItem.Create("Video Tutorial", "Video Tutorial", "icon_play.png", null, true, true, displayImage: "freccia_dx_blue.png"));

        // This uses the value last stored by HTTPGetTMANVelmevex_OnComplete.
        if (APPWorkSpace.UserConfig.IsSupport)
        {
            pItems.Add(HomeMenuItem.Create("Assistenza", "Assistenza", "comunicazioni.png", null, true, true, displayImage: "freccia_dx_blue.png"));
        }
    }

    #endregion
}
