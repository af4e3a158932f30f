/*
 * Shows one news item, which NewsPage hands over through a static field before pushing this page.
 */
namespace com.albedex.velmevex.Views;

public partial class NewsDetailPage : ContentPage
{
    public static Entities.NewsItem SelectedNews;
    public NewsDetailPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // SelectedNews must be set before this page appears; otherwise these reads throw.
        lblTitle.Text = SelectedNews.Title;
        lblText.Text = SelectedNews.Text;
        lblDate.Text = SelectedNews.PublishingDateSTR;
    }
}
