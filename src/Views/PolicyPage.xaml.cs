using com.albedex.velmevex.Core;
using com.albedex.velmevex.mobile;


namespace com.albedex.velmevex.Views;

public partial class PolicyPage : ContentPage
{
    bool pFromLogin = false;
    bool pActive = true;
    public PolicyPage(bool FromLogin)
    {
        NavigationPage.SetHasNavigationBar(this, false);
        pFromLogin = FromLogin;
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        pageHeader.BackIsVisible = pFromLogin;
        pActive = true;
        // Handler is added on every appearance and removed when the page disappears, so one
        // accept link starts one exit timer.
        webViewMain.Source = APPWorkSpace.UserConfig.PolicyURL + "?token=" + APPWorkSpace.BearerToken;
        webViewMain.Navigating += WebViewNavigating;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        pActive = false;
        webViewMain.Navigating -= WebViewNavigating;
    }

    async void WebViewNavigating(object sender, WebNavigatingEventArgs e)
    {
        if (e.Url.Contains("/Login/PrivacyePolicyAcceptMobile"))
        {
            // After acceptance the back button is shown even when the page was not opened from
            // login.
            pageHeader.BackIsVisible = true;
            ExitIn10Seconds();
        }
    }

    async Task ExitIn10Seconds()
    {
        // 5 * 2000 milliseconds is a 10 second wait.
        await Task.Delay(5 * 2000);
        // Leaving the page first stops the automatic navigation, unless the page is shown again.
        if (pActive)
        {
            if (pFromLogin)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Update UI
                    ((App)Application.Current).OpenDashboard();
                });
            }
            else
            {
                await Navigation.PopToRootAsync();
            }
        }

    }
}
