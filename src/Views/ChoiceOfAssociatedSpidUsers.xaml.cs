/*
 * Lists the users associated with the current account and lets one be picked to sign in as. Each
 * time the page appears it fetches the associated users: with more than one it shows the header
 * and fills the list, otherwise it opens the dashboard straight away. Tapping a user swaps the
 * shared bearer token to that user's token and requests their configuration. Success opens the
 * dashboard, while an error or a false Result restores the token saved before the tap.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using com.albedex.velmevex.mobile;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.Views;
using com.albedex.velmevex.Core;
using Microsoft.Maui;

namespace com.albedex.velmevex.Views
{
    public partial class ChoiceOfAssociatedSpidUsers : ContentPage
    {
        /// <summary>
        /// Set on the main thread from the associated-users reply, and only when that reply has
        /// more than one user and a true Result; until then it stays null and is passed to
        /// AddUserPage as it is.
        /// </summary>
        private List<UserLogin> Users;

        public ChoiceOfAssociatedSpidUsers()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // Handlers are attached after InitializeComponent because btnLog, lstUsers and
            // btnAddUser are created there.
            AttachEvents();
        }

        public void AttachEvents()
        {
            btnLog.Clicked += BtnLog_Clicked;
            lstUsers.ItemTapped += lstUsers_ItemTapped;
            btnAddUser.Clicked += btnAddUser_Clicked;
        }

        private void BtnLog_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(ChoiceOfAssociatedSpidUsers), nameof(btnLog), UserEventType.user_action);
            PerformLogout();
        }

        private async void PerformLogout()
        {
            // Logout is called only when the user confirms with "Sì"; "No" leaves the page as it
            // was.
            if (await DisplayAlert("Uscita applicazione", "Sei sicuro di voler uscire dall' applicazione?", "Sì", "No"))
            {
                ((App)Application.Current).Logout(false);
            }
        }

        private void btnAddUser_Clicked(object sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(ChoiceOfAssociatedSpidUsers), nameof(btnAddUser), UserEventType.user_action);
            // If the associated-users reply has not arrived yet, Users is still null here.
            Navigation.PushAsync(new AddUserPage(Users));
        }

        /// <summary>
        /// previousToken is what the error paths restore, and pendingToken is the token of the most
        /// recently tapped user.
        /// </summary>
        private string previousToken { get; set; }
        private string pendingToken;
        private void lstUsers_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            HonestlyticsManager.RegisterEvent(nameof(ChoiceOfAssociatedSpidUsers), nameof(lstUsers), UserEventType.user_action);
            UserLogin userLogin = (UserLogin)e.Item;

            HTTPGetUserConfig httpGetUserConfig = new HTTPGetUserConfig();
            // Both handlers are wired before Execute, so a reply cannot be raised before they are
            // attached.
            httpGetUserConfig.OnComplete += HttpGetUserConfig_OnCompleteAsync;
            httpGetUserConfig.OnError += HttpGetUserConfig_OnError;
            // The previous token is kept so the error handlers can put it back; a second tap before
            // the first reply arrives keeps the token from before the first tap.
            if (APPWorkSpace.BearerToken != pendingToken)
                previousToken = APPWorkSpace.BearerToken;
            pendingToken = userLogin.Token;
            // The workspace token is switched before the request runs, so anything reading
            // APPWorkSpace.BearerToken during the request sees the tapped user's token.
            APPWorkSpace.BearerToken = userLogin.Token;
            httpGetUserConfig.Token = userLogin.Token;
            httpGetUserConfig.CityCode = APPWorkSpace.GetCityCode();
            httpGetUserConfig.Execute();
        }

        private async void HttpGetUserConfig_OnError(object sender, EventArgs e)
        {
            // The alert appears only when Result is false, but the token is restored in both
            // cases.
            if (!((HTTPGetUserConfig)sender).Result)
            {
                await DisplayAlert("Attenzione", "Errore in fase di login", "OK");
            }
            APPWorkSpace.BearerToken = previousToken;
        }

        private async void HttpGetUserConfig_OnCompleteAsync(object sender, EventArgs e)
        {
            HTTPGetUserConfig httpGetUserConfig = (HTTPGetUserConfig)sender;
            if (httpGetUserConfig.Result)
            {
                LoginSuccessActions();
            }
            else
            {
                // On a failed config load the previous token is put back and the user is sent to
                // AddUserPage with the username prefilled.
                APPWorkSpace.BearerToken = previousToken;
                await DisplayAlert("Attenzione", httpGetUserConfig.Message, "OK");
                AddUserPage addUserPage = new AddUserPage(Users);
                addUserPage.Username = httpGetUserConfig.Username;
                // This goes through App.NavigationPage rather than this page's Navigation
                // property.
                App.NavigationPage.Navigation.PushAsync(addUserPage);
            }
        }

        private async Task LoginSuccessActions()
        {
            // OpenDashboard is queued onto the UI thread, whichever thread raised OnComplete.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ((App)Application.Current).OpenDashboard();
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // A new request starts on every appearance, including a return from AddUserPage, so
            // the list is reloaded each time.
            HTTPGetUtentiAssociatiPagante httpGetUtentiAssociatiPagante = new HTTPGetUtentiAssociatiPagante();
            httpGetUtentiAssociatiPagante.OnComplete += httpGetUtentiAssociatiPagante_OnComplete;
            httpGetUtentiAssociatiPagante.Execute();
        }

        private void httpGetUtentiAssociatiPagante_OnComplete(object sender, EventArgs e)
        {
            HTTPGetUtentiAssociatiPagante httpGetUtentiAssociatiPagante = (HTTPGetUtentiAssociatiPagante)sender;

            // With 0 or 1 users the header is hidden and the dashboard opens at once. With 3 users
            // the header is shown, but the list is filled only if Result is true.
            if (httpGetUtentiAssociatiPagante.UserLogins.Count > 1)
            {
                MainThread.BeginInvokeOnMainThread(() => panelHeader.IsVisible = true);
                if (httpGetUtentiAssociatiPagante.Result)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Users = httpGetUtentiAssociatiPagante.UserLogins;
                        lstUsers.ItemsSource = Users;
                    });
                }
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() => panelHeader.IsVisible = false);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ((App)Application.Current).OpenDashboard();
                });
            }
        }
    }
}
