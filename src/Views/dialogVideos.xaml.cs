/*
 * Shows a modal list of tutorial videos; tapping one opens a TutorialPage for that video's link
 * and closes the modal, while Cancel only closes it. The constructor stores the list on this page
 * and in Core.APPWorkSpace.Videos, and OnAppearing binds it to lvVideos. The fromLogin flag picks
 * which navigation stack receives the tutorial page.
 */
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.Entities;

namespace com.albedex.velmevex.Views;

public partial class dialogVideos : ContentPage
{
    /// <summary>
    /// Set once in the constructor and read only when a video is tapped.
    /// </summary>
    private bool _fromLogin;
    public List<VideoTutorial> Videos { get; set; }
    public dialogVideos(List<VideoTutorial> videos, bool fromLogin)
    {
        NavigationPage.SetHasNavigationBar(this, false);

        InitializeComponent();
        AttachEvents();

        _fromLogin = fromLogin;

        // Makes the same list reachable through the shared workspace, outside this page.
        Core.APPWorkSpace.Videos = videos;

        Videos = videos;
    }

    private void AttachEvents()
    {
        btnCancel.Clicked += btnCancel_Clicked;
    }

    private void btnCancel_Clicked(object? sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("dialogVideos", "btnCancel", UserEventType.user_action);

        Navigation.PopModalAsync();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Runs on every appearance, so the list is rebound each time the page is shown.
        lvVideos.ItemsSource = Videos;
    }

    private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("dialogVideos", "lvVideos", UserEventType.user_action);

        // The tapped StackLayout's BindingContext is the list item, which supplies the link.
        var video = (sender as StackLayout).BindingContext as VideoTutorial;

        if (!_fromLogin)
        {
            mobile.App.NavigationPage.Navigation.PushAsync(new TutorialPage(video.Link, false));
        }
        else
        {
            // From login the page is pushed on the login page's navigation, the one open in that
            // flow (this dialog is modal and has no navigation stack of its own).
            Application.Current.MainPage.Navigation.PushAsync(new TutorialPage(video.Link, false));
        }

        // Runs after the push in either branch.
        Navigation.PopModalAsync();
    }
}
