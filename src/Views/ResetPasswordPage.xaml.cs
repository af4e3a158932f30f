/*
 * Drives a two-stage password-reset screen. First the user finds a municipality, either by typing
 * or by pressing search, and picks it from the list. Then they submit a username and email for
 * that municipality. Each city lookup is an HTTPGetElencoComuni request tagged with an increasing
 * counter, and the shared completion handler shows only the reply whose counter still matches.
 * Choosing a city, or passing one to the constructor, reveals the login panel; a successful reset
 * clears stored login data and closes the page.
 */
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.ViewCells;
using com.albedex.daylunch.Core;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace com.albedex.velmevex.Views;

public partial class ResetPasswordPage : ContentPage
{
    /// <summary>
    /// Incremented before every city request, and the current value marks the only reply allowed to
    /// fill the list. Example: typing "Rom" then "Roma" sends counters 1 and 2, so a late reply to
    /// 1 is ignored.
    /// </summary>
    int pSearchCounter = 0;
    CityItem pSelectedCity { get; set; } = null;
    public ResetPasswordPage(CityItem selectedCity)
	{
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
        AttachEvents();

        pSelectedCity = selectedCity;
        // With no city passed in, the login panel stays hidden until one is chosen from the search
        // results.
        if (pSelectedCity != null)
        {
            lblNomeComune.Text = pSelectedCity.Name;
            panelLogin.IsVisible = true;
        }
    }

    private void AttachEvents()
    {
        eCity.TextChanged += ECity_TextChanged;
        lstCities.ItemSelected += LstCities_ItemSelected;
        btnSearch.Clicked += btnSearch_Clicked;
        btnResetPassword.Clicked += BtnResetPassword_Clicked;
    }

    private void btnSearch_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(ResetPasswordPage), "btnSearch", UserEventType.user_action);
        string cSearchString = eCity.Text;
        // Null text becomes empty, so the Length checks below work on a string.
        if (string.IsNullOrEmpty(cSearchString))
            cSearchString = "";

        if (cSearchString.Length == 0)
        {
            lstCities.ItemsSource = null;
            lblNoCities.Text = "Esegui la ricerca del comune a cui ti vuoi collegare";
            lblNoCities.IsVisible = true;
            lblNoCities.TextColor = Colors.DimGray;
        }
        else
        {
            // Three characters are the minimum here and in ECity_TextChanged; "Ro" clears the list
            // and shows the red message instead of querying.
            if (cSearchString.Length > 2)
            {
                pSearchCounter++;
                var request = new HTTPGetElencoComuni
                {
                    SearchCounter = pSearchCounter,
                    SearchText = cSearchString
                };
                request.OnComplete += HttpGetElencoComuni_OnComplete;
                request.Execute();
            }
            else
            {
                lstCities.ItemsSource = null;
                lblNoCities.Text = "Numero di caratteri insufficienti per la ricerca ";
                lblNoCities.IsVisible = true;
                lblNoCities.TextColor = Colors.Red;
            }
        }
    }

    private void BtnResetPassword_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(ResetPasswordPage), "btnResetPassword", UserEventType.user_action);

        string username = eUsername.Text;
        string email = eEmail.Text;

        // Each missing value returns without sending a request or showing any message.
        if (string.IsNullOrEmpty(username))
            return;

        if (pSelectedCity == null)
            return;

        if (string.IsNullOrEmpty(email))
            return;

        var request = new HTTPResetPassword();
        request.OnComplete += HttpResetPassword_OnComplete;
        request.Username = username;
        request.CityCode = pSelectedCity.Code;
        request.Email = email;
        request.Execute();
    }

    private async void HttpResetPassword_OnComplete(object sender, EventArgs e)
    {
        var request = (HTTPResetPassword)sender;
        if (request.Result)
        {
            // Awaiting the alert means login data is cleared and the page popped only after the
            // user dismisses it.
            await DisplayAlert("Operazione riuscita", request.MessageToShow, "OK");

            // Reset dei dati di login dell'applicazione
            LoginData.ClearLoginData();

            Navigation.PopAsync();
        }
        else
            DisplayAlert("Attenzione", request.MessageToShow, "OK");
    }

    private void LstCities_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(ResetPasswordPage), "LstCities_ItemSelected", UserEventType.user_action);

        // Setting SelectedItem to null at the end raises ItemSelected again with nothing selected,
        // which this check skips; it also lets the same city be chosen again later.
        if (lstCities.SelectedItem != null)
        {
            pSelectedCity = (CityItem)lstCities.SelectedItem;
            lblNomeComune.Text = pSelectedCity.Name;
            panelLogin.IsVisible = true;
        }

        // Deseleziona l’elemento nella ListView
        lstCities.SelectedItem = null;
    }

    private void btnCancelSelect_Clicked(object sender, EventArgs e)
    {
        Navigation.PopAsync();
    }

    private void btnCancelLogin_Clicked(object sender, EventArgs e)
    {
        // Hides and empties the credential fields, but pSelectedCity keeps the last choice until
        // another city is selected.
        eUsername.Text = "";
        eEmail.Text = "";
        panelLogin.IsVisible = false;
    }

    private void ECity_TextChanged(object sender, TextChangedEventArgs e)
    {
        string cSearchText = eCity.Text;
        // Unlike the search button, short text leaves the current list and message as they are.
        if (cSearchText.Length > 2)
        {
            pSearchCounter++;
            var request = new HTTPGetElencoComuni
            {
                SearchCounter = pSearchCounter,
                SearchText = cSearchText
            };
            request.OnComplete += HttpGetElencoComuni_OnComplete;
            request.Execute();
        }
    }

    private void HttpGetElencoComuni_OnComplete(object sender, EventArgs e)
    {
        var request=(HTTPGetElencoComuni)sender;

        // Failed replies and replies to older searches change nothing on screen.
        if (request.Result && request.SearchCounter == pSearchCounter)
        {
            // An empty result hides the list and shows a red not-found message in its place.
            if (request.Cities.Count == 0)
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

                lstCities.ItemsSource = request.Cities;
            }
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
}
