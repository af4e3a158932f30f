/*
 * Runs the login screen. The user searches for and picks a municipality, the page loads that
 * municipality's identity-provider and enrollment settings, and then it offers credential, SPID,
 * MyID or CIE login and enrollment. External identity flows leave the page for a web page, the CIE
 * ID service or a PIN page. They come back through the app-level ComunicaAppV5MessageArrived
 * event, whose payload is either a token or an error. The shared _Iscrizione flag decides whether
 * that payload finishes a login, through an HTTPGetUserConfig request for the selected city, or
 * continues an enrollment in a web view.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.Services;
using com.albedex.velmevex.mobile.Views.Iscrizione;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System.Net.Http;

using Debug = System.Diagnostics.Debug;
using HttpMethod = System.Net.Http.HttpMethod;
using System.Web;

namespace com.albedex.velmevex.Views
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Response object from the info request for the selected municipality, assigned in
        /// requestInfoSpid_OnComplete. The video, SPID/MyID enrollment and CIE enrollment handlers
        /// dereference it directly, so that request must have completed first.
        /// </summary>
        private HTTPGetInfoSpid _responseRequestInfoSpid;
        /// <summary>
        /// Enrollment switches and links taken from that same response; they drive UpdateUI and are
        /// passed on to the enrollment pages.
        /// </summary>
        private IscrizioneInfo _iscrizioneInfo;
        private SpidInfo info;
        private CieInfo cieInfo;
        int pSearchCounter;
        CityItem pSelectedCity;
        readonly ICieID _cieIDService;
        TapGestureRecognizer resetPassword_tapped = new TapGestureRecognizer();
        TapGestureRecognizer removeAll_tapped = new TapGestureRecognizer();
        TapGestureRecognizer imgBack_tapped = new TapGestureRecognizer();
        TapGestureRecognizer btnCancel_tapped = new TapGestureRecognizer();
        TapGestureRecognizer btnDichAcc_tapped = new TapGestureRecognizer();
        TapGestureRecognizer videos_tapped = new TapGestureRecognizer();
        /// <summary>
        /// True while an enrollment through a digital identity is under way, so the next app
        /// callback is routed to enrollment instead of login. OpenNuovaIscrizioneIdentitaDigitale
        /// and the CIE enrollment handler set it; it is cleared when the callback is consumed or
        /// when the NFC check fails.
        /// </summary>
        private bool _Iscrizione = false;
        DateTime? lastTapped;
        int tappedCount;
        private bool canTap = true;

        /// <summary>
        /// A true panelVisibility hides both municipality panels and false shows them.
        /// </summary>
        public LoginPage(bool panelVisibility)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            AttachEvents();


            // Dropping any earlier subscription by this page before subscribing keeps at most one
            // video-dialog handler for it.
            MessagingCenter.Unsubscribe<TutorialPage>(this, "PRESENT_VIDEO_DIALOG");
            MessagingCenter.Subscribe<TutorialPage>(this, "PRESENT_VIDEO_DIALOG", sender =>
            {
                HonestlyticsManager.RegisterEvent(nameof(LoginPage), "present_video_dialog", UserEventType.user_action);
                DialogsManager.ShowDialog(new dialogVideos(APPWorkSpace.Videos, true));
            });

            if (panelVisibility)
            {
                panelCommon.IsVisible = false;
                panelComune.IsVisible = false;
            }
            else
            {
                panelCommon.IsVisible = true;
                panelComune.IsVisible = true;
            }
        }

        private void Videos_tapped_Tapped(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "videos_tapped", UserEventType.user_action);
            // Shows the video list delivered with the municipality info, not the global
            // APPWorkSpace.Videos used by the messaging handler.
            DialogsManager.ShowDialog(new dialogVideos(_responseRequestInfoSpid.VideoVelmeVex, true));
        }

        /// <summary>
        /// Wires every control handler. The SPID provider panel starts hidden, and one
        /// reset-password recognizer serves both reset labels.
        /// </summary>
        private void AttachEvents()
        {
            this.panelSpids.IsVisible = false;
            this.eCity.TextChanged += ECity_TextChanged;
            this.btnSearch.Clicked += btnSearch_Clicked;

            this.lstCities.ItemSelected += LstCities_ItemSelected;
            this.lstMySpidInfo.ItemSelected += LstMySpidInfo_ItemSelected;

            this.lblResetPassword.GestureRecognizers.Add(resetPassword_tapped);
            this.lblResetPassword2.GestureRecognizers.Add(resetPassword_tapped);
            this.btnCancel.GestureRecognizers.Add(btnCancel_tapped);
            btnCancel_tapped.Tapped += btnCancel_tapped_Tapped;
            this.btnDichAcc.GestureRecognizers.Add(btnDichAcc_tapped);
            btnDichAcc_tapped.Tapped += btnDichAcc_tapped_Tapped;
            this.lblremoveAll.GestureRecognizers.Add(removeAll_tapped);
            resetPassword_tapped.Tapped += ResetPassword_tapped_Tapped;
            removeAll_tapped.Tapped += RemoveAll_tapped_Tapped;
            this.videos.GestureRecognizers.Add(videos_tapped);
            videos_tapped.Tapped += Videos_tapped_Tapped;

            this.imgBack.GestureRecognizers.Add(imgBack_tapped);
            imgBack_tapped.Tapped += ImgBack_tapped_Tapped;
            this.btnSpid.Clicked += BtnSpid_Clicked;
            this.btnCancelSpid.Clicked += BtnCancelSpid_Clicked;
            this.btnCIE.Clicked += BtnCIE_Clicked;

            // All four enrollment buttons go through handlers that read the municipality info
            // response.
            this.btnNuovaIscrizione.Clicked += stackNuovaIscrizioneGesture_Tapped;
            this.btnIscrivitiConSpid.Clicked+= stackNuovaIscrizioneSpidGesture_Tapped;
            this.btnIscrivitiConMyID.Clicked+= stackNuovaIscrizioneMyIDGesture_Tapped;
            this.btnIscrivitiConCIE.Clicked+= stackNuovaIscrizioneCIEGesture_Tapped;

            (Microsoft.Maui.Controls.Application.Current as App).ComunicaAppV5MessageArrived += App_ComunicaAppV5MessageArrived;
        }

        /// <summary>
        /// Each enrollment option follows its own flag, and the outer stack follows the general
        /// flag, so hiding the stack hides all options regardless of the others.
        /// </summary>
        private void UpdateUI()
        {
            stackMainNuovaIscrizione.IsVisible = _iscrizioneInfo.IscrizioneAbilitata;
            btnNuovaIscrizione.IsVisible = _iscrizioneInfo.IscrizioneCredenzialiAbilitata;
            btnIscrivitiConSpid.IsVisible = _iscrizioneInfo.IscrizioneSpidAbilitata;
            btnIscrivitiConMyID.IsVisible = _iscrizioneInfo.IscrizioneMyIdAbilitata;
            btnIscrivitiConCIE.IsVisible = _iscrizioneInfo.IscrizioneCieAbilitata;
        }
        
        void requestInfoSpid_OnError(object sender, EventArgs e)
        {
            
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// The request raises this event with itself as sender, and its properties hold the
        /// response data. _iscrizioneInfo is assigned before UpdateUI reads it.
        /// </summary>
        void requestInfoSpid_OnComplete(object sender, EventArgs e)
        {
            _responseRequestInfoSpid = sender as HTTPGetInfoSpid;
            _iscrizioneInfo = _responseRequestInfoSpid.IscrizioneInfo;
            
            AvailableIconVideo();
            
            UpdateUI();
        }

        private async void stackNuovaIscrizioneCIEGesture_Tapped(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(null, "stackNuovaIscrizioneCIEGesture_Tapped", UserEventType.user_action);
            // Appends the enrollment marker as an extra query parameter, so a Url ending in ?a=1
            // becomes ?a=1&iscriviti=true.
            var url = _responseRequestInfoSpid.cie.Url + "&iscriviti=true";
            // Set before the platform branches; a failed NFC check clears it again before
            // returning, so the next callback is still treated as a login.
            this._Iscrizione = true;            
            var nfcService = Handler.MauiContext.Services.GetService<ICheckNFCAvailable>();

            // iOS hands off to the external CIE ID service after an explanatory alert, while other
            // platforms open the in-app PIN page. Both branches require NFC first.
            if (Microsoft.Maui.Controls.Device.RuntimePlatform == "iOS")
            {
                if (!nfcService.GetIsAvailable())
                {
                    this._Iscrizione = false;
                    await DisplayAlert("Attenzione", "Il tuo dispositivo non è compatibile con l'accesso CIE", "Ok");
                    return;
                }
                await DisplayAlert("Attenzione", "Per accedere all’APP tramite CIE è necessario installare l’APP CIE ID. Qualora si sbagliasse l’inserimento delle credenziali CIE sarà necessario chiudere e riaprire l’APP VelmeVex e, successivamente, inserire le credenziali corrette.", "OK");
                var cieIDService = Handler.MauiContext.Services.GetService<ICieID>();
                cieIDService.setURL = url;
                cieIDService.Start();
            }
            else
            {
                if (!nfcService.GetIsAvailable())
                {
                    this._Iscrizione = false;
                    await DisplayAlert("Attenzione", "Il tuo dispositivo non è compatibile con l'accesso CIE", "Ok");
                    return;
                }
                // The PIN page reads this static URL, so it must be set before the page is created
                // and pushed; the push is not awaited.
                CIEPinRequest.setUrl = url;
                _ = Navigation.PushAsync(new CIEPinRequest());
            }
            
        }
        private void stackNuovaIscrizioneMyIDGesture_Tapped(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "stackNuovaIscrizioneMyIDGesture_Tapped", UserEventType.user_action);
            // Enrollment with MyID reuses the SPID provider list, so two analytics events are
            // recorded for one tap.
            stackNuovaIscrizioneSpidGesture_Tapped(sender,e);
        }
        private void stackNuovaIscrizioneSpidGesture_Tapped(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "stackNuovaIscrizioneSpidGesture_Tapped", UserEventType.user_action);
            var sInfo = _responseRequestInfoSpid.SpidInfo;
            // With several providers the user chooses in a list page, which receives
            // _iscrizioneInfo; with exactly one, its URL is opened directly with the enrollment
            // marker.
            if (sInfo.IdPElenco.Count > 1)
            {
                this.Navigation.PushAsync(new IscrizioneListaSpidProviders(sInfo.IdPElenco, _iscrizioneInfo));
                return;
            }

            var url = sInfo.IdPElenco[0].Url + "&iscriviti=true";
            OpenNuovaIscrizioneIdentitaDigitale(url);
        }

        /// <summary>
        /// Setting _Iscrizione here makes the provider's return callback resume enrollment. The
        /// saml argument is empty on the first call and carries the callback payload on the second.
        /// </summary>
        private void OpenNuovaIscrizioneIdentitaDigitale(string url, string saml = "")
        {
            this._Iscrizione = true;
            this.Navigation.PushAsync(new IscrizioneConIdentitaDigitaleWebView(url, _iscrizioneInfo, saml));
        }

        private void stackNuovaIscrizioneGesture_Tapped(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "stackNuovaIscrizioneGesture_Tapped", UserEventType.user_action);
            // Enrollment with username and password goes straight to the municipality's enrollment
            // link and does not touch _Iscrizione.
            this.Navigation.PushAsync(new IscrizioniWebView(_iscrizioneInfo.IscrizioneLink, false));
        }

        /// <summary>
        /// Tap wrappers record analytics and then forward to the click-style handlers.
        /// </summary>
        private void btnDichAcc_tapped_Tapped(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "btnDichAcc", UserEventType.user_action);
            btnDichAcc_Clicked(sender, e);
        }

        private void btnCancel_tapped_Tapped(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "btnCancel", UserEventType.user_action);
            btnCancelLogin_Clicked(sender, e);
        }

        async void btnDichAcc_Clicked(object sender, EventArgs e)
        {
            await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(APPWorkSpace.LinkAgidDichiarazioneAccessibilita, BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// Login flow with CIE: it uses cieInfo.Url without the enrollment marker and leaves
        /// _Iscrizione unchanged, so the returning callback is treated as a login.
        /// </summary>
        private async void BtnCIE_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "btnCIE", UserEventType.user_action);

            var nfcService = Handler.MauiContext.Services.GetService<ICheckNFCAvailable>();

            // iOS
            if (Microsoft.Maui.Controls.Device.RuntimePlatform == "iOS")
            {
                if (!nfcService.GetIsAvailable())
                {
                    await DisplayAlert("Attenzione", "Il tuo dispositivo non è compatibile con l'accesso CIE", "Ok");
                    return;
                }

               
                await DisplayAlert("Attenzione", "Per accedere all’APP tramite CIE è necessario installare l’APP CIE ID. Qualora si sbagliasse l’inserimento delle credenziali CIE sarà necessario chiudere e riaprire l’APP VelmeVex e, successivamente, inserire le credenziali corrette.", "OK");
                var cieIDService = Handler.MauiContext.Services.GetService<ICieID>();
                cieIDService.setURL = cieInfo.Url;
                cieIDService.Start();
            }
            else
            {
                // android
                if (!nfcService.GetIsAvailable())
                {
                    await DisplayAlert("Attenzione", "Il tuo dispositivo non è compatibile con l'accesso CIE", "Ok");
                    return;
                }
                CIEPinRequest.setUrl = cieInfo.Url;
                _ = Navigation.PushAsync(new CIEPinRequest());
            }
        }

        private void RemoveAll_tapped_Tapped(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(null, "removeALl_tapped", UserEventType.user_action);
            // The returned Task is not awaited, so this handler returns before the confirmation
            // dialog is answered.
            RemoveAll_tapped_TappedAsync();
        }

        private async Task RemoveAll_tapped_TappedAsync()
        {
            // result is true only when the user picks Procedi; Esci leaves all data untouched.
            bool result = await DisplayAlert("ATTENZIONE", "Cliccando Procedi saranno rimossi tutti i dati di navigazione salvati e sarà svuotata la cache", "Procedi", "Esci");

            if (result)
            {
                // The database is cleared only when it exists, but saved login data is cleared
                // whenever the user confirms.
                if (APPWorkSpace.Database != null)
                {
                    await APPWorkSpace.Database.ClearAll();
                }
                com.albedex.daylunch.Core.LoginData.ClearLoginData();

                // Deletes the temp directory recursively and recreates it empty. Any IO exception
                // is swallowed, so a partial delete shows no error.
                try
                {
                    var localFilePath = System.IO.Path.GetTempPath();
                    if (System.IO.Directory.Exists(localFilePath))
                    {
                        System.IO.Directory.Delete(localFilePath, true);
                    }

                    if (!System.IO.Directory.Exists(localFilePath))
                    {
                        System.IO.Directory.CreateDirectory(localFilePath);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        private void App_ComunicaAppV5MessageArrived(string message)
        {
            var payload = message.Replace("velmevexv5://", "");
            if (!this._Iscrizione)
            {
                // Any payload containing "error" anywhere is treated as a failure; every other
                // payload is used as the access token.
                if (!payload.Contains("error"))
                {
                    // After a successful identity callback, this page stops reacting to the
                    // video-dialog message.
                    MessagingCenter.Unsubscribe<TutorialPage>(this, "PRESENT_VIDEO_DIALOG");
                    // Sends the token together with the city chosen in LstCities_ItemSelected;
                    // SpidAccess marks the login as coming from an identity provider.
                    var request = new HTTPGetUserConfig() { Token = payload, CityCode = pSelectedCity.Code, SpidAccess = true };
                    request.OnComplete += HttpGetUserConfig_OnComplete;
                    request.Execute();
                    return;
                }
                var authErrorMessage = payload.Replace("error?messaggio=", "");
                // The message arrives percent-encoded; it is decoded before it is shown.
                DisplayAlert("ATTENZIONE", Uri.UnescapeDataString(authErrorMessage), "OK");
                return;
            }
            // The flag is cleared before navigating, so a later callback is handled as a login
            // again. The payload is passed as the saml value to the municipality's redirect page.
            this._Iscrizione = false;
            OpenNuovaIscrizioneIdentitaDigitale(this._iscrizioneInfo.IscrizioneRedirectIdentitaDigitali, payload);
        }

        void HttpGetUserConfig_OnComplete(object sender, EventArgs e)
        {
            // The sender is the request itself, which carries Result, SpidAccess and the city code
            // it was sent with.
            HTTPGetUserConfig response = (HTTPGetUserConfig)sender;

            // The city code is stored globally only after a successful configuration response,
            // using the city the request was sent for.
            if (response.Result)
            {
                APPWorkSpace.Spid = response.SpidAccess;
                APPWorkSpace.pCityCode = response.CityCode;
                LoginSuccessActions();
            }
            else
            {
                DisplayAlert("Attenzione", "Login non riuscito, verifica i dati inseriti.", "OK");
            }
        }

        /// <summary>
        /// Opens the tapped SPID provider's login URL in WebPage, which reads the static URLToOpen
        /// and so needs it set before the push.
        /// </summary>
        private async void LstMySpidInfo_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "lstMySpidInfo", UserEventType.user_action);
            if (lstMySpidInfo.SelectedItem != null)
            {
                WebPage.URLToOpen = ((IdP)lstMySpidInfo.SelectedItem).Url;
                await Navigation.PushAsync(new WebPage());
            }
            // Clearing the selection lets the same provider be tapped again. The ItemSelected
            // event that this raises has a null item and is skipped by the check above.
            lstMySpidInfo.SelectedItem = null;
        }

        /// <summary>
        /// Reverses the multi-provider state of BtnSpid_Clicked: the provider panel is hidden and
        /// Cancel shown again.
        /// </summary>
        private void BtnCancelSpid_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "btnCancelSpid", UserEventType.user_action);
            this.btnCancel.IsVisible = true;
            this.panelSpids.IsVisible = false;
        }

        

        private async void BtnSpid_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "btnSpid", UserEventType.user_action);
            // With several providers the list is shown inside this page and Cancel is hidden; with
            // one, its login page opens directly.
            if (info.IdPElenco.Count > 1)
            {
                this.lstMySpidInfo.ItemsSource = info.IdPElenco;
                this.btnCancel.IsVisible = false;
                this.panelSpids.IsVisible = true;
                return;
            }

            WebPage.URLToOpen = info.IdPElenco[0].Url;
            await Navigation.PushAsync(new WebPage());            
        }

        /// <summary>
        /// Back works in two steps. From the login panel it returns to the municipality view; from
        /// there it closes the municipality panels, empties the city list and calls
        /// SetAppInDemoMode(false).
        /// </summary>
        private void ImgBack_tapped_Tapped(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "imgBack_tapped", UserEventType.user_action);
            if (panelLogin.IsVisible)
            {
                panelLogin.IsVisible = false;
                btnSpid.IsVisible = false;
                panelSpids.IsVisible = false;
                btnCancel.IsVisible = true;
            }
            else
            {
                panelComune.IsVisible = false;
                panelCommon.IsVisible = false;

                lstCities.ItemsSource = null;

                SetAppInDemoMode(false);
            }
        }

        private void btnSearch_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "btnSearch", UserEventType.user_action);
            // A null entry is turned into an empty string, so both null and "" reach the prompt
            // branch.
            string searchText = eCity.Text;

            if (string.IsNullOrEmpty(searchText))
            {
                searchText = "";
            }

            if (searchText.Length == 0)
            {
                this.lstCities.ItemsSource = null;

                lblNoCities.Text = "Esegui la ricerca del comune a cui ti vuoi collegare";
                lblNoCities.IsVisible = true;
                lblNoCities.TextColor = Colors.DimGray;
            }
            else
            {
                // A non-empty search reruns the text-changed handler with the current entry text;
                // null arguments are passed because no real event occurred.
                ECity_TextChanged(null, null);
            }
        }

        private void ResetPassword_tapped_Tapped(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "resetPassword_tapped", UserEventType.user_action);
            // Pushes on the application's main page navigation, not this page's, and passes the
            // city selected last, if any.
            Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushAsync(new ResetPasswordPage(pSelectedCity));
        }

        /// <summary>
        /// Selecting a municipality stores it in pSelectedCity, shows its name and starts the info
        /// request for its code. That request supplies the provider, CIE and enrollment data read
        /// by the other handlers.
        /// </summary>
        private void LstCities_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(LoginPage), "lstCities", UserEventType.user_action);
            if (lstCities.SelectedItem != null) //  sono entrato nel login e ho cambiato ente
            {
                pSelectedCity = ((CityItem)lstCities.SelectedItem);

                this.lblNomeComune.Text = pSelectedCity.Name;

                this.btnCancel.IsVisible = true;
                this.eCity.Unfocus();

                HTTPGetInfoSpid request = new HTTPGetInfoSpid();
                request.CityCode = pSelectedCity.Code;
                request.OnComplete += HttpGetInfoSpid_OnComplete;
                request.Execute();
            }

            // Resetting the selection allows the same municipality to be picked again. The
            // resulting null selection event is ignored by the check above.
            this.lstCities.SelectedItem = null;
        }
    }
}
