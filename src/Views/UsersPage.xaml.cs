/*
 * Shows the logins a user can switch between and performs the switch when one is tapped. On
 * appearing, it reads the stored logins, sets the add button's visibility and requests the
 * associated users with the first stored login's token; the completion handler merges in stored
 * logins not already returned and binds the list. A tap replaces APPWorkSpace.BearerToken with the
 * entry's token, or sends its username and password instead, after saving the old token in
 * previousToken, then runs a config request. Success pops the page or opens ChangePasswordPage,
 * and failure restores previousToken.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;

namespace com.albedex.velmevex.Views;

public partial class UsersPage : ContentPage
{
    /// <summary>
    /// Stays null until the associated-users request succeeds; the same list instance is then
    /// handed to AddUserPage.
    /// </summary>
    List<UserLogin> Users;
    public UsersPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        this.InitializeComponent();
        AttachEvents();
    }
    
    public void AttachEvents()
    {
        lstUsers.ItemTapped += lstUsers_ItemTapped;
        btnAddUser.Clicked += btnAddUser_Clicked;

    }

    private void btnAddUser_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("UsersPage", "btnAddUser", UserEventType.user_action);
        Navigation.PushAsync(new Views.AddUserPage(Users));
    }
    
    /// <summary>
    /// Token that was active before the latest tap, read back by both failure handlers.
    /// </summary>
    string previousToken { get; set; }
    private void lstUsers_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        HonestlyticsManager.RegisterEvent("UsersPage", "lstUsers_ItemTapped", UserEventType.user_action);
        UserLogin userLogin = ((UserLogin)e.Item);
        HTTPGetUserConfig httpGetUserConfig = new HTTPGetUserConfig();
        httpGetUserConfig.OnComplete += HttpGetUserConfig_OnCompleteAsync;
        httpGetUserConfig.OnError += HttpGetUserConfig_OnError;
        // A stored token becomes the bearer token at once, with the old one kept in TemporaryToken
        // and previousToken; without one, the bearer token is left alone and the credentials
        // travel in the request.
        if (!string.IsNullOrEmpty(userLogin.Token))
        {
            previousToken = APPWorkSpace.BearerToken;
            APPWorkSpace.TemporaryToken = APPWorkSpace.BearerToken;
            APPWorkSpace.BearerToken = userLogin.Token;
            httpGetUserConfig.Token = userLogin.Token;
        }
        else
        {
            previousToken = APPWorkSpace.BearerToken;
            httpGetUserConfig.Username = userLogin.Username;
            httpGetUserConfig.Password = userLogin.Password;
        }
        httpGetUserConfig.CityCode = APPWorkSpace.GetCityCode();
        httpGetUserConfig.Execute();
    }

    private async void HttpGetUserConfig_OnError(object sender, EventArgs e)
    {
        // The alert appears only when Result is false, but the token is restored in every case.
        if (!((HTTPGetUserConfig)sender).Result)
        {
            await DisplayAlert("Attenzione", "Errore in fase di login", "OK");
        }
        // Restores the token that was active before the tap; a tapped login without a token
        // leaves it as it was.
        APPWorkSpace.BearerToken = previousToken;
    }

    private async void HttpGetUserConfig_OnCompleteAsync(object sender, EventArgs e)
    {
        HTTPGetUserConfig httpGetUserConfig = ((HTTPGetUserConfig)sender);

        // Only a true Result counts as a completed switch.
        if (httpGetUserConfig.Result)
        {
            LoginSuccessActions();
        }
        else
        {
            // A failed config load puts back the token that was active before the tap and sends
            // the user to AddUserPage with the username prefilled, so the credentials can be
            // entered again.
            APPWorkSpace.BearerToken = previousToken;
            await DisplayAlert("Attenzione", httpGetUserConfig.Message, "OK");

            AddUserPage page = new AddUserPage(this.Users);
            page.Username = httpGetUserConfig.Username;

            App.NavigationPage.Navigation.PushAsync(page);
        }
    }

    private async Task LoginSuccessActions()
    {
        // These flags are set before navigating, so pages shown next can see that the user was
        // just changed.
        APPWorkSpace.fromChangeUser = true;
        APPWorkSpace.OpenUsersPage = false;
        // ChangePasswordByUsersList chooses between opening ChangePasswordPage for the new
        // configuration and returning to the previous page; both are posted to the main thread.
        if (APPWorkSpace.ChangePasswordByUsersList)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Navigation.PushAsync(new ChangePasswordPage(false, null, APPWorkSpace.UserConfig, true));
            });
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopAsync();
            });
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        List<UserLogin> userLogins = await APPWorkSpace.Database.GetUsers();
        // With Spid the add button is always hidden; otherwise it is hidden when
        // PswAttivaSuPagante is set.
        if (APPWorkSpace.Spid)
        {
            btnAddUser.IsVisible = false;
        }
        else
        {
            btnAddUser.IsVisible = !APPWorkSpace.PswAttivaSuPagante;
        }
        HTTPGetUtentiAssociatiPagante httpUtentiAssociatiPagante = new HTTPGetUtentiAssociatiPagante();
        httpUtentiAssociatiPagante.OnComplete += httpGetUtentiAssociatiPagante_OnComplete;
        // The associated users are requested with the token of the first stored login.
        httpUtentiAssociatiPagante.TokenToUse = userLogins[0].Token;
        httpUtentiAssociatiPagante.Execute();
    }

    private async void httpGetUtentiAssociatiPagante_OnComplete(object sender, EventArgs e)
    {
        HTTPGetUtentiAssociatiPagante httpGetUtentiAssociatiPagante = (HTTPGetUtentiAssociatiPagante)sender;
        // On a failed request nothing is rebound, so the list keeps its previous source.
        if (httpGetUtentiAssociatiPagante.Result)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                Users = httpGetUtentiAssociatiPagante.UserLogins;
                if (!APPWorkSpace.Spid)
                {
                    List<UserLogin> logins = await APPWorkSpace.Database.GetUsers();
                    for (int i = 0; i < logins.Count; i++)
                    {
                        string userName=null;
                        if (!string.IsNullOrEmpty(logins[i].Token))
                        {
                            // The token is Base64-decoded and split on '|', and the first field is
                            // the user name; a token decoding to "a|b" yields "a".
                            string[] credentials = ConvertManager.Base64Decode(logins[i].Token).Split('|');
                            userName = credentials[0];
                        }
                        else
                        {
                            userName = logins[i].Username;
                        }
                        // Stored logins are matched to returned users by user name, so duplicates
                        // are skipped; the resolved name is written onto the stored login, which
                        // is added only when PswAttivaSuPagante is false.
                        if (Users.Where(u => u.Username == userName).FirstOrDefault() == null)
                        {
                            logins[i].Username = userName;
                            if (!APPWorkSpace.PswAttivaSuPagante)
                            {
                                Users.Add(logins[i]);
                            }
                        }
                        
                    }
                }
                lstUsers.ItemsSource = Users;
            }); 
        }
    }
}
