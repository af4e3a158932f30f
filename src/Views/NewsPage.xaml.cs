/*
 * Lists the news and opens a tapped item's detail. The list is fetched again on every appearance,
 * and a failed request leaves the previous list shown.
 */
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;

namespace com.albedex.velmevex.Views;

public partial class NewsPage : ContentPage
{
    List<NewsItem> News;
    public NewsPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();

        AttachEvents();
    }

    public void AttachEvents()
    {
        this.lstNews.ItemTapped += lstNews_ItemTapped;
    }

    private void lstNews_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        HonestlyticsManager.RegisterEvent("NewsPage", "lstNews", UserEventType.user_action);

        if (e.Item != null)
        {
            // Handed over through the static field, which NewsDetailPage reads when it appears.
            NewsDetailPage.SelectedNews = (NewsItem)e.Item;

            Navigation.PushAsync(new NewsDetailPage());
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, including the return from the detail page, so the list is
        // refreshed each time.
        StartHTTPGetNews();
    }

    private void StartHTTPGetNews()
    {
        HTTPGetNews httpGetNews = new HTTPGetNews();
        httpGetNews.OnComplete += HttpGetNews_OnComplete;
        httpGetNews.Execute();
    }

    private void HttpGetNews_OnComplete(object sender, EventArgs e)
    {
        var httpGetNews = (HTTPGetNews)sender;

        if (httpGetNews.Result)
        {
            // The completion event may be raised off the UI thread, so the ItemsSource assignment
            // is marshalled back to the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                News = httpGetNews.News;
                this.lstNews.ItemsSource = News;
            });
        }
    }
}
