/*
 * Drives the login page: when the info response arrives it shows or hides the digital-identity,
 * CIE, video and accessibility controls and opens the credentials panel. Typing a city name sends
 * a server search at exactly three characters and filters that result locally for longer text. A
 * per-request counter lets only the newest search response update the list. A login is sent for
 * the typed credentials and selected city, and on success the user and city are saved before
 * routing to password change, dashboard or users page. Five quick taps on the logo, allowed only
 * after btnAccedi sets canTap, switch the app to demo mode.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile;
using com.albedex.velmevex.mobile.Views.Iscrizione;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace com.albedex.velmevex.Views
{
    public partial class LoginPage : ContentPage
    {
        public List<CityItem> Cities { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A URL left in the static fields of IscrizioneListaSpidProviders is used once: the
            // web view is pushed, then both fields are cleared so that returning to this page does
            // not push it again.
            if (!string.IsNullOrEmpty(IscrizioneListaSpidProviders.Url))
            {                
                Navigation.PushAsync(new IscrizioneConIdentitaDigitaleWebView(IscrizioneListaSpidProviders.Url, IscrizioneListaSpidProviders._iscrizioneInfo, ""));
                IscrizioneListaSpidProviders.Url = null;
                IscrizioneListaSpidProviders._iscrizioneInfo = null;
            }            
        }

        /// <summary>
        /// The video icon is visible only when the info response has arrived and lists at least one
        /// video; before the response arrives, or with an empty list, it stays hidden.
        /// </summary>
        private void AvailableIconVideo()
        {
            if (_responseRequestInfoSpid == null)
            {
                videos.IsVisible = false;
                return;
            }
            if (_responseRequestInfoSpid.VideoVelmeVex.Count == 0)
            {
                videos.IsVisible = false;
                return;
            }
            videos.IsVisible = true;
        }

        private void HttpGetInfoSpid_OnComplete(object sender, EventArgs e)
        {           
            // The sender is the finished request itself, cast back so its results can be read.
            HTTPGetInfoSpid responseRequestInfoSpid = (HTTPGetInfoSpid)sender;
            this._responseRequestInfoSpid = responseRequestInfoSpid;
            this._iscrizioneInfo = this._responseRequestInfoSpid.IscrizioneInfo;

            AvailableIconVideo();

            info = responseRequestInfoSpid.SpidInfo;
            // btnSpid is only ever made visible here; an inactive or missing SpidInfo leaves it as
            // it was.
            if(info != null)
            {
                if(info.isActive)
                {
                    btnSpid.IsVisible = true;
                    btnSpid.Text = info.textButtonSpid;
                }
            }

            this.cieInfo = responseRequestInfoSpid.cie;

            // The global APPWorkSpace.ActiveCIE flag follows the CIE button's visibility.
            if (responseRequestInfoSpid.cie.IsActive)
            {
                btnCIE.IsVisible = true;
                APPWorkSpace.ActiveCIE = true;
            }
            else
            {
                btnCIE.IsVisible = false;
                APPWorkSpace.ActiveCIE = false;

            }


            panelLogin.IsVisible = true;
            // A fresh Credenziali becomes the binding context each time the info response arrives.
            panelCredenziali.BindingContext = new Credenziali();

            if (!string.IsNullOrEmpty(APPWorkSpace.LinkAgidDichiarazioneAccessibilita))
            {
                btnDichAcc.IsVisible = true;
                btnDichAcc.IsEnabled = true;
            }
            else
            {
                btnDichAcc.IsVisible = false;
                btnDichAcc.IsEnabled = false;
            }

            UpdateUI();
        }

        private void ECity_TextChanged(object sender, TextChangedEventArgs e)
        {
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                // The length tests pick one of three paths. A length of exactly 3 (">2 && <=3")
                // queries the server. Longer text filters the cached Cities without a new request.
                // Shorter text clears everything. For example, "Rom" sends a request, and "Roma"
                // filters what that request returned.
                string searchText = eCity.Text;
                if (searchText.Length > 2 && searchText.Length <= 3)
                {
                    // Each request carries the current counter value. If requests 1 and 2 are both
                    // in flight, a late reply to request 1 fails the check in
                    // HttpGetElencoComuni_OnComplete and is ignored.
                    pSearchCounter++;
                    HTTPGetElencoComuni request = new HTTPGetElencoComuni();
                    request.SearchCounter = pSearchCounter;
                    request.SearchText = searchText;
                    request.OnComplete += HttpGetElencoComuni_OnComplete;
                    request.Execute();
                }
                else if (searchText.Length > 3)
                {
                    if (Cities != null)
                    {
                        List<CityItem> newCitySet = new List<CityItem>();
                        // The match is case-insensitive on name or code. Cities keeps the full
                        // server result, so deleting characters back to four or more re-filters
                        // from the full set.
                        newCitySet.AddRange(Cities.Where(x => x.Name.ToLower().Contains(searchText.ToLower()) || x.Code.ToLower().Contains(searchText.ToLower())).ToList());
                        SetCitiesOnList(newCitySet);
                    }
                }
                else
                {
                    Cities?.Clear();
                    lstCities.ItemsSource = null;
                    lblNoCities.Text = "Esegui la ricerca del comune a cui ti vuoi collegare";
                    lblNoCities.IsVisible = true;
                    lblNoCities.TextColor = Colors.DimGray;
                }
            });
        }

        private void HttpGetElencoComuni_OnComplete(object sender, EventArgs e)
        {
            HTTPGetElencoComuni request = (HTTPGetElencoComuni)sender;
            // A failed request or an outdated counter leaves the list unchanged.
            if (request.Result == true && request.SearchCounter == pSearchCounter)
            {
                Cities = request.Cities;
                SetCitiesOnList(Cities);
            }
        }

        public void SetCitiesOnList(List<CityItem> citiesFiltered)
        {

            // A null or empty list hides the list view and shows the red "not found" message
            // instead.
            if (citiesFiltered == null || citiesFiltered.Count == 0)
            {
                lstCities.IsVisible = false;
                lblNoCities.Text = "Non è stato trovato alcun comune.";
                lblNoCities.TextColor = Colors.Red;
                lblNoCities.IsVisible = true;
            }
            else
            {
                lblNoCities.IsVisible = false;
                lstCities.IsVisible = true;
                lstCities.ItemsSource = citiesFiltered;
            }
        }

        private void btnLogin_Clicked(object sender, EventArgs e)
        {
            string username = eUsername.Text;
            string password = ePassword.Text;
            // The request is sent only when both fields are non-empty and a city is selected.
            // Otherwise the click does nothing and shows no message.
            if (string.IsNullOrEmpty(username) == false && string.IsNullOrEmpty(password) == false && pSelectedCity != null)
            {
                HTTPGetUserConfig request = new HTTPGetUserConfig();
                request.OnComplete += HttpGetUserConfig_OnCompleteAsync;
                request.OnError += HttpGetUserConfig_OnError;
                request.Username = username;
                request.Password = password;
                request.CityCode = pSelectedCity.Code;
                request.Execute();
            }
        }


        private void HttpGetUserConfig_OnError(object sender, EventArgs e)
        {
            // The alert is dispatched to the main thread, and the returned task is not awaited.
            Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() =>
            {
                DisplayAlert("Error", "Login non valido", "OK");

            });
        }

        private void btnAccedi_Clicked(object sender, EventArgs e)
        {
            // canTap arms the logo tap gesture. The endpoint is chosen from the current demo flag
            // each time this button is pressed.
            canTap = true;
            if (EndPointManager.URLGetInstance().DemoApp)
                EndPointManager.URLGetInstance().EndPoint = EndPointManager.URLDEMO;
            else
                EndPointManager.URLGetInstance().EndPoint = EndPointManager.URL;


            panelCommon.IsVisible = true;
            panelComune.IsVisible = true;
        }

        private void btnCancelSelect_Clicked(object sender, EventArgs e)
        {
            lstCities.ItemsSource = null;
            // Emptying eCity also raises its TextChanged handler, which takes the short-text path
            // and clears Cities.
            eCity.Text = "";
            panelComune.IsVisible = false;
            panelCommon.IsVisible = false;
        }

        private void btnCancelLogin_Clicked(object sender, EventArgs e)
        {
            eUsername.Text = "";
            ePassword.Text = "";
            panelLogin.IsVisible = false;
        }

        private void HttpGetUserConfig_OnCompleteAsync(object sender, EventArgs e)
        {
            HTTPGetUserConfig response = (HTTPGetUserConfig)sender;
            // LoginSuccessActions is started without awaiting, so this handler returns before
            // saving and navigation finish.
            if (response.Result)
            {
                LoginSuccessActions();

            }
            else
            {
                DisplayAlert("Attenzione", "Login non riuscito, verifica i dati inseriti.", "OK");

            }
        }

        private async Task LoginSuccessActions()
        {
            UserLogin user = new UserLogin();
            MessagingCenter.Unsubscribe<TutorialPage>(this, "PRESENT_VIDEO_DIALOG");

            // Without a bearer token, the typed username and password are saved with no token.
            // With a token, a SPID login saves the server's username and an empty password.
            if (string.IsNullOrEmpty(APPWorkSpace.BearerToken))
            {
                user.Fullname = APPWorkSpace.UserConfig.Fullname;
                user.Username = eUsername.Text;
                user.Password = ePassword.Text;
            }
            else
            {
                user.Fullname = APPWorkSpace.UserConfig.Fullname;
                if (!APPWorkSpace.Spid)
                {
                    user.Username = eUsername.Text;
                    user.Password = ePassword.Text;
                }
                else
                {
                    user.Username = APPWorkSpace.UserConfig.User.UserName;
                    user.Password = "";
                }
                user.Token = APPWorkSpace.BearerToken;
            }

            await APPWorkSpace.Database.SavePersonAsync(user);
            // pSelectedCity is dereferenced here; the credential path only reaches this point with
            // a city selected, because btnLogin_Clicked requires it.
            APPWorkSpace.SaveCityCode(pSelectedCity.Code);

            if (!APPWorkSpace.Spid)
            {
                DateTime? exPassDate = APPWorkSpace.UserConfig.User.ExpirePasswordDate;
                // The password counts as expired when there is no expiry date or the converted
                // current date is later than it. In that case the bearer token is set on
                // RestService and the change-password page receives the typed password.
                if (exPassDate == null || DateUtilities.ConvertToGregorianCalendar(DateTime.Now) > (DateTime)exPassDate)
                {
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        RestService.GetInstance().SetBearerToken(APPWorkSpace.BearerToken);
                        Navigation.PushAsync(new ChangePasswordPage(true, ePassword.Text, APPWorkSpace.UserConfig, false));
                    });
                }
                else
                {
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        App app = (App)Microsoft.Maui.Controls.Application.Current;
                        app.OpenDashboard();
                    });
                }
            }
            else
            {
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                {
                    App app = (App)Microsoft.Maui.Controls.Application.Current;
                    app.OpenUsersPage();
                });
            }
        }

        private void logoImage_tapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Taps count only while each follows the previous one within 3 seconds. A longer gap
            // resets the count to zero and does not count the tap that found the gap, so the next
            // tap starts a fresh sequence. For example, taps at 0, 1, 2, 3 and 4 seconds reach
            // five and turn on demo mode.
            if (canTap)
            {
                bool restore = false;
                if (lastTapped == null)
                {
                    lastTapped = DateTime.Now;
                    tappedCount++;
                    restore = true;
                }
                else if ((DateTime.Now - lastTapped.Value).TotalSeconds > 3)
                {
                    restore = false;

                    lastTapped = null;
                    tappedCount = 0;
                }
                else
                {
                    lastTapped = DateTime.Now;
                    tappedCount++;
                    restore = true;
                }

                if (restore == true && tappedCount == 5)
                {
                    // Reaching five disables the gesture until btnAccedi_Clicked sets canTap
                    // again.
                    canTap = false;

                    restore = false;
                    lastTapped = null;
                    tappedCount = 0;
                    SetAppInDemoMode(true);
                }
            }
        }

        private void SetAppInDemoMode(bool demoApp)
        {
            // The flag is stored as a string under "DemoAPP". EndPoint itself is not changed here;
            // btnAccedi_Clicked selects the demo URL from this flag.
            com.albedex.daylunch.Core.PreferencesHelper.SetValue("DemoAPP", demoApp.ToString());
            lblDemo.IsVisible = demoApp;
            EndPointManager.URLGetInstance().DemoApp = demoApp;
        }
    }
}
