/*
 * Loads a merchant list over HTTP each time the page appears, binds it to the list view, and opens
 * a detail page for a tapped merchant. The tapped merchant reaches the detail page through a
 * static property.
 */
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;

namespace com.albedex.velmevex.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MerchantsPage : ContentPage
{
    List<MerchantItem> Merchants;

    public MerchantsPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();

        AttachEvents();
    }

    void AttachEvents()
    {
        lstMerchants.ItemTapped += lstMerchants_ItemTapped;
    }

    private async void lstMerchants_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        HonestlyticsManager.RegisterEvent("MerchantsPage", "lstMerchants_ItemTapped", UserEventType.user_action);

        if (e.Item != null)
        {
            // Set before the detail page is created, since that page reads this static property.
            MerchantDetailPage.SelectedMerchant = (MerchantItem)e.Item;
            await Navigation.PushAsync(new MerchantDetailPage());
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Runs on every appearance, including the return from the detail page, so the list reloads
        // each time.
        StartHTTPGetEsercenti();
    }

    private void StartHTTPGetEsercenti()
    {
        var httpGetEsercenti = new HTTP.HTTPGetEsercenti();
        httpGetEsercenti.OnComplete += HttpGetEsercenti_OnComplete;

        httpGetEsercenti.Execute();
    }

    private void HttpGetEsercenti_OnComplete(object sender, EventArgs e)
    {
        var httpGetEsercenti = (HTTP.HTTPGetEsercenti)sender;

        // A failed request leaves the previous items shown.
        if (httpGetEsercenti.Result)
        {
            // ItemsSource is UI state, so it is set on the main thread whatever thread raised the
            // event.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Merchants = httpGetEsercenti.Merchants;
                lstMerchants.ItemsSource = Merchants;
            });
        }
    }
}
