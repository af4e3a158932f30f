/*
 * Adds another login account to a list of saved users. Pressing the login button checks the typed
 * credentials and the city code, rejects a username already in Users, and otherwise starts an
 * HTTPGetUserConfig request. When the request succeeds, its completion handler stores a new
 * UserLogin in the local database and leaves the page.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;


namespace com.albedex.velmevex.Views;

public partial class AddUserPage : ContentPage

{
    private int pSearchCounter;

	/// <summary>
	/// Copied into the username field in OnAppearing, so set it before the page is shown.
	/// </summary>
	public string? Username { get; set; }
    public List<UserLogin> Users { get; set; }

    public AddUserPage(List<UserLogin> Users)
	{

       NavigationPage.SetHasNavigationBar(this, false);


        InitializeComponent();
        AttachEvents();

        this.Users = Users;


    }
    private void AttachEvents()
    {
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        eUsername.Text = Username;

    }



    void btnLogin_Clicked(object sender  , EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(AddUserPage), nameof(btnLogin), UserEventType.user_action);
            var Username = eUsername.Text;
            var Password = ePassword.Text;
            var CityCode = APPWorkSpace.GetCityCode();

            if (String.IsNullOrEmpty(Username) || String.IsNullOrEmpty(Password) || CityCode == null)
                return;

        // Matching is exact, case-sensitive equality; if Users is null, no duplicate is found and
        // the request goes ahead.
        var alreadyPresent = Users?.FirstOrDefault(u => u.Username == Username);

        if (alreadyPresent == null)
        {
            var HttpGetUserConfig = new HTTPGetUserConfig();
            HttpGetUserConfig.OnComplete += HttpGetUserConfig_OnCompleteAsync;
            HttpGetUserConfig.Username = Username;
            HttpGetUserConfig.Password = Password;
            HttpGetUserConfig.CityCode = APPWorkSpace.GetCityCode();
            HttpGetUserConfig.Execute();

        }

        else
            DisplayAlert("Attenzione", "Utente già presente", "OK");
    }

    private async void HttpGetUserConfig_OnCompleteAsync(object? sender, EventArgs e)
    {
        // Assumes the event is raised by the HTTPGetUserConfig it was attached to.
        var HttpGetUserConfig = (HTTPGetUserConfig)sender;
        if (HttpGetUserConfig.Result)
        {
            try
            {
                // Only errors from saving are caught; a false Result shows the login-failed alert
                // instead.
                await LoginSuccessActions(HttpGetUserConfig.TokenToUse);
            }
            catch (Exception)
            {
                await DisplayAlert("Attenzione", "Errore generico", "OK");
            }


        }
        else
            DisplayAlert("Attenzione", "Login non riuscito, verifica i dati inseriti.", "OK");
    }
    async Task LoginSuccessActions(string tokenToUse)
    {
        UserLogin NewUser = new UserLogin();

        // Fullname comes from the shared workspace config, not from the request object.
        NewUser.Fullname = APPWorkSpace.UserConfig.Fullname;
        // The fields are read again at completion, so edits made after clicking are what gets
        // saved.
        NewUser.Username = eUsername.Text;
        NewUser.Password = ePassword.Text;

        // Either branch leaves Token equal to tokenToUse.
        if (tokenToUse != APPWorkSpace.BearerToken)
            NewUser.Token = tokenToUse;

        else
            NewUser.Token = APPWorkSpace.BearerToken;

        await APPWorkSpace.Database.SavePersonAsync(NewUser);


        // Navigation is marshalled to the UI thread because the save continuation may resume
        // elsewhere.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            Navigation.PopAsync();

        });
    }



}
