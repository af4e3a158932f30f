/*
 * Shows the user's profile. Each time the page appears it starts a profile request. When that
 * request succeeds, the stored profile fills the labels on the main thread, and seven day flags
 * colour seven frame and label pairs. The change-password button opens a password page and is
 * hidden when the workspace Spid flag is set.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using Device = Microsoft.Maui.Controls.Device;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.mobile.Logs;

namespace com.albedex.velmevex.Views;

public partial class ProfilePage : ContentPage
{
    /// <summary>
    /// Holds the last successfully fetched profile, which UpdateUI reads; it stays null until a
    /// request succeeds.
    /// </summary>
    UserProfileItem pUserProfile;
    public ProfilePage()
    {

        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();

        // Must follow InitializeComponent, since btnChangePassword exists only after the XAML is
        // loaded.
        AttachEvents();

    }

    private void AttachEvents()
    {
        btnChangePassword.Clicked += BtnChangePassword_Clicked;
    }

    private void BtnChangePassword_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("ProfilePage", "btnChangePassword", UserEventType.user_action);
        APPWorkSpace.fromProfileUser = true;
        // The push is not awaited, so the handler returns before navigation finishes.
        Navigation.PushAsync(new ChangePasswordPage(false, null, APPWorkSpace.UserConfig, false));
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        
        // The button is only ever hidden here, never made visible again.
        if(APPWorkSpace.Spid)
           btnChangePassword.IsVisible = false;
        
        // Runs on every appearance, so returning to the page sends a fresh request with its own
        // handler.
        StartHTTPGetUserProfile();

    }

    private void StartHTTPGetUserProfile()
    {
        HTTPGetUserProfile httpGetUserProfile = new HTTPGetUserProfile();

        httpGetUserProfile.OnComplete += HttpGetUserProfile_OnComplete;
        httpGetUserProfile.Execute();
    }

    private async void HttpGetUserProfile_OnComplete(object? sender, EventArgs e)
    {
        HTTPGetUserProfile httpGetUserProfile = (HTTPGetUserProfile)sender;

        // On failure nothing changes, and the previous profile and labels stay shown.
        if (httpGetUserProfile.Result)
        {
            pUserProfile = httpGetUserProfile.UserProfile;
            UpdateUI();
        }


    }

    private void UpdateUI()
    {
        // Completion may be raised off the UI thread, so the label updates are queued to the main
        // thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            lblFullName.Text = pUserProfile.FullName;
            lblSchool.Text = pUserProfile.SchoolName;
            lblClass.Text = pUserProfile.ClassName;
            lblDiet.Text = pUserProfile.Diet;
            lblUserCode.Text = pUserProfile.Code.ToString();

            SetFrameColor(frameDay1, labelDay1, pUserProfile.Day1);
            SetFrameColor(frameDay2, labelDay2, pUserProfile.Day2);
            SetFrameColor(frameDay3, labelDay3, pUserProfile.Day3);
            SetFrameColor(frameDay4, labelDay4, pUserProfile.Day4);
            SetFrameColor(frameDay5, labelDay5, pUserProfile.Day5);
            SetFrameColor(frameDay6, labelDay6, pUserProfile.Day6);
            SetFrameColor(frameDay7, labelDay7, pUserProfile.Day7);


            lblTutorFullName.Text = pUserProfile.TutorFullName;
            lblTutorAddress.Text = pUserProfile.TutorFullAddress;
            lblTutorPhone.Text = pUserProfile.TutorPhone;
            lblTutorMail.Text = pUserProfile.TutorMail;
        });

    }

    private void SetFrameColor(Frame frame, Label label, bool userReturn)
    {
        // A true flag gives a light green frame with green text; a false flag gives a white frame
        // with light grey text.
        if (userReturn)
        {
            frame.BackgroundColor = Color.FromHex("D4EDDA");
            label.TextColor = Colors.Green;
        }
        else
        {
            frame.BackgroundColor = Colors.White;
            label.TextColor = Colors.LightGray;
        }
    }
}
