/*
 * Lets a user change their password. Each time the page appears, it fetches the password rules and
 * shows their text. The change button checks the fields locally, then sends the old and new
 * passwords with the workspace bearer token. When the server accepts, each stored login whose code
 * matches the returned user code gets the current bearer token, and the page then either opens the
 * dashboard or pops itself. A user list can also be shown; tapping a user fetches that user's
 * configuration and pops the page on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace com.albedex.velmevex.Views;

public partial class ChangePasswordPage : ContentPage
{
    /// <summary>
    /// OnAppearing reads Fullname from this for the header title, so it must be set before the page
    /// appears.
    /// </summary>
    UserConfigItem userItem { get; set; }

    bool pFromLogin = false;
    bool pFromDashBoard = false;
    bool firstTime = true;
    bool pFromChangeUser = false;

    /// <summary>
    /// Null until the first successful rules reply; UpdateUI and CheckConstraints read it.
    /// </summary>
    PasswordConstraintsItem pPasswordConstraints;

    TapGestureRecognizer resetPassword_tapped = new TapGestureRecognizer();

    string pPreviousPassword;

    List<UserLogin> Users;

    public ChangePasswordPage(bool FromLogin, string previousPassword, UserConfigItem user, bool FromDashBoard)
    {
        pPreviousPassword = previousPassword;

        pFromLogin = FromLogin;

        pFromDashBoard = FromDashBoard;

        // The dashboard flag is also copied to the shared workspace; HttpChangePassword_OnComplete
        // clears it when the server answers.
        APPWorkSpace.fromDashboard = pFromDashBoard;

        // Only the first page built while isFirstTime is set marks fromChangeUser. Clearing the
        // flag leaves both values alone for later pages.
        if (APPWorkSpace.isFirstTime)
        {
            APPWorkSpace.isFirstTime = false;
            APPWorkSpace.fromChangeUser = true;
        }

        userItem = user;

        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();

        // The old password is filled in only when coming from login with a non-empty value;
        // otherwise the user types it.
        if (pFromLogin)
        {
            try
            {
                if (!string.IsNullOrEmpty(previousPassword))
                {
                    eOldPassword.Text = previousPassword;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        // Handlers are attached after InitializeComponent, because the controls exist only from
        // then on.
        AttachEvents();
    }

    void AttachEvents()
    {
        btnChangePassword.Clicked += BtnChangePassword_Clicked;
        btnSwitchUser.Clicked += BtnSwitchUser_Clicked;
        lstUsers.ItemTapped += lstUsers_ItemTapped;
    }

    /// <summary>
    /// This only shows the list; the switch itself starts when an item is tapped.
    /// </summary>
    private void BtnSwitchUser_Clicked(object? sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("ChangePasswordPage", "btnSwitchUser", UserEventType.user_action);

        lstUsers.IsVisible = true;
    }

    /// <summary>
    /// Checks run in order: both new fields, then the old password, then equality, then the rules.
    /// The first failure shows its alert and stops, so an empty old password with mismatched new
    /// ones gets only the old-password alert.
    /// </summary>
    private void BtnChangePassword_Clicked(object? sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("ChangePasswordPage", "btnChangePassword", UserEventType.user_action);

        string pwd = eOldPassword.Text;
        string newPwd = eNewPasword.Text;
        string newPwdRepeat = eNewPasswordRepeat.Text;

        if (string.IsNullOrEmpty(newPwd) || string.IsNullOrEmpty(newPwdRepeat))
        {
            DisplayAlert("Attenzione", "Tutti i campi devono essere compilati", "Ok");
            return;
        }
        if (string.IsNullOrEmpty(pwd))
        {
            DisplayAlert("Criterio password", "Inserire la password precedente", "Ok");
            return;
        }
        if (!newPwd.Equals(newPwdRepeat))
        {
            DisplayAlert("Criterio password", "La password di conferma non coincide con la password inserita", "Ok");
            return;
        }

        // CheckConstraints repeats the empty and equality checks, so here only the rules can make
        // it fail.
        if (CheckConstraints(newPwd, newPwdRepeat))
        {
            StartHTTPChangePassword(pwd, newPwd, newPwdRepeat);
        }
        else
        {
            DisplayAlert("Criterio password", "Nuova password non valida verificare i criteri", "Ok");
        }

    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();
        pageHeader.Title = "Cambio password " + userItem.Fullname;

        // The rules are fetched again on every appearance. Until the first reply arrives,
        // pPasswordConstraints is unset, and CheckConstraints then leaves the rules to the server.
        StartHTTPGetPasswordConstraints();
    }

    #region HTTP Methods

    void StartHTTPGetPasswordConstraints()
    {
        HTTPGetPasswordConstraints httpGetPasswordConstraints = new HTTPGetPasswordConstraints();
        httpGetPasswordConstraints.OnComplete += HttpGetPasswordConstraints_OnComplete;
        // Errors go to the same handler, which tells success from failure through Result.
        httpGetPasswordConstraints.OnError += HttpGetPasswordConstraints_OnComplete;
        httpGetPasswordConstraints.Execute();
    }

    private void HttpGetPasswordConstraints_OnComplete(object? sender, EventArgs e)
    {
        HTTPGetPasswordConstraints http = (HTTPGetPasswordConstraints)sender;

        if (http.Result)
        {
            pPasswordConstraints = http.PasswordConstraints;
            // UpdateUI posts the label change to the main thread.
            UpdateUI();
            return;
        }
        // A failed request (or an unsuccessful reply) is told to the user; the server still
        // checks the new password against its rules.
        MainThread.BeginInvokeOnMainThread(() => DisplayAlert("Attenzione", "Errore generico", "OK"));
    }

    void StartHTTPChangePassword(string oldPassword, string newPassword, string newPasswordRepeat)
    {
        HTTPChangePassword httpChangePassword = new HTTPChangePassword();
        httpChangePassword.OnComplete += HttpChangePassword_OnComplete;
        httpChangePassword.OldPassword = oldPassword;
        httpChangePassword.NewPassword = newPassword;
        httpChangePassword.NewPassword2 = newPasswordRepeat;
        // The request is authorised with the workspace's current bearer token.
        httpChangePassword.OverrideTokenToUse = APPWorkSpace.BearerToken;
        httpChangePassword.Execute();
    }

    async void HttpChangePassword_OnComplete(object? sender, EventArgs e)
    {
        // Cleared whatever the outcome, since the request has ended.
        APPWorkSpace.fromDashboard = false;

        HTTPChangePassword http = (HTTPChangePassword)sender;
        if (http.Result)
        {
            List<UserLogin> usersLocal = await APPWorkSpace.Database.GetUsers();

            // A stored login's code is the first '|'-separated field of its Base64-decoded token,
            // or its username when the token is empty. A token decoding to "A|B" gives code "A".
            // Each match gets the current bearer token and is saved.
            for (int i = 0; i < usersLocal.Count; i++)
            {
                string fiscalCode = null;

                if (!string.IsNullOrEmpty(usersLocal[i].Token))
                {
                    string userEncode = ConvertManager.Base64Decode(usersLocal[i].Token);
                    fiscalCode = userEncode.Split('|')[0];
                }
                else
                {
                    fiscalCode = usersLocal[i].Username;
                }

                if (fiscalCode == http.UserCode)
                {
                    usersLocal[i].Token = APPWorkSpace.BearerToken;
                    await APPWorkSpace.Database.UpdatePersonAsync(usersLocal[i]);
                }
            }

            // The alert is awaited, so navigation waits until the user dismisses it.
            await DisplayAlert("Operazione riuscita", http.MessageToShow, "OK");

            // After a change from login or from the users list, the flag is reset and the
            // dashboard opens; otherwise the page returns to the previous one.
            if (pFromLogin || APPWorkSpace.ChangePasswordByUsersList)
            {
                APPWorkSpace.ChangePasswordByUsersList = false;

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ((App)Application.Current).OpenDashboard();
                });
            }
            else
                await Navigation.PopAsync();
        }
        else
        {
            DisplayAlert("Attenzione", http.MessageToShow, "OK");
        }
    }

    #endregion

    /// <summary>
    /// Copies the rules' description text into the requirements label. Call it only after
    /// pPasswordConstraints is set.
    /// </summary>
    void UpdateUI()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            lblRequirements.Text = pPasswordConstraints.Text;
        });
    }


    /// <summary>
    /// Sends the tapped user's stored username and password, plus the workspace city code, to fetch
    /// that user's configuration. A null item does nothing.
    /// </summary>
    void lstUsers_ItemTapped(object? sender, ItemTappedEventArgs e)
    {
        HonestlyticsManager.RegisterEvent("ChangePasswordPage", "lstUsers", UserEventType.user_action);

        if (e.Item != null)
        {
            UserLogin user = (UserLogin)e.Item;

            HTTPGetUserConfig httpConfig = new HTTPGetUserConfig();
            httpConfig.OnComplete += HttpGetUserConfig_OnCompleteAsync;
            httpConfig.Username = user.Username;
            httpConfig.Password = user.Password;
            httpConfig.CityCode = APPWorkSpace.GetCityCode();
            httpConfig.Execute();
        }
    }

    /// <summary>
    /// On success the page is popped; on failure an alert asks the user to check the data.
    /// </summary>
    private void HttpGetUserConfig_OnCompleteAsync(object? sender, EventArgs e)
    {
        HTTPGetUserConfig http = (HTTPGetUserConfig)sender;
        if (http.Result)
        {
            LoginSuccessActions();
        }
        else
            DisplayAlert("Attenzione", "Login non riuscito, verifica i dati inseriti.", "OK");
    }

    /// <summary>
    /// Only posts a PopAsync to the main thread.
    /// </summary>
    async System.Threading.Tasks.Task LoginSuccessActions()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            Navigation.PopAsync();
        });
    }

    /// <summary>
    /// Returns true only when both strings are non-empty and equal, and, once rules are loaded, the
    /// length is in range and every required character class appears. With all three classes
    /// required, "abcdefgh" fails for lacking a digit and an uppercase letter, while "Abcdefg1"
    /// passes if 8 is within the bounds.
    /// </summary>
    bool CheckConstraints(string newPassword, string newPasswordRepeat)
    {
        bool ret = false;

        if (string.IsNullOrEmpty(newPassword) || string.IsNullOrEmpty(newPasswordRepeat))
        {
            return ret;
        }

        if (newPassword.Equals(newPasswordRepeat))
        {
            // Without the rules (their reply has not arrived, or the request failed) the new
            // password is left to the server, which checks it against the same rules.
            if (pPasswordConstraints == null)
                return true;

            // Both length bounds are inclusive. With MinLength 8 and MaxLength 16, passwords of 8
            // and 16 characters pass, while 7 and 17 fail.
            if (newPassword.Length >= pPasswordConstraints.MinLength && newPassword.Length <= pPasswordConstraints.MaxLength)
            {
                // Starts from true, and each missing class sets it false. No later check sets it
                // back, so one miss rejects the password.
                ret = true;

                if (pPasswordConstraints.NumberRequired)
                {
                    // char.IsDigit, IsUpper and IsLower follow Unicode categories, so non-ASCII
                    // digits and letters also satisfy these checks.
                    if (!newPassword.Any(char.IsDigit))
                    {
                        ret = false;
                    }
                }

                if (pPasswordConstraints.UpperCaseRequired)
                {
                    if (!newPassword.Any(char.IsUpper))
                    {
                        ret = false;
                    }
                }

                if (pPasswordConstraints.LowerCaseRequired)
                {
                    if (!newPassword.Any(char.IsLower))
                    {
                        ret = false;
                    }
                }
            }
        }
        else
        {
            ret = false;
        }

        return ret;
    }
}
