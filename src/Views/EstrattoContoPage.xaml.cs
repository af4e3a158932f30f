/*
 * Lets the user pick a school year and request an account statement for it. On appearing, the page
 * downloads the year list, binds it to the picker and selects the first entry. The button then
 * sends a request carrying the chosen year's NameAs, and the completion handler shows any server
 * message and opens the returned Detail in the browser.
 */
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;


namespace com.albedex.velmevex.Views;


public partial class EstrattoContoPage : ContentPage
{
    private List<RechargeItem> Recharges;

    private List<InvoiceItem> Invoices;

    private List<AnnoScolastico> _anniScolastici;

    private static object _selectedItem;

    public EstrattoContoPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);

        InitializeComponent();

        AttachEvents();
    }

    private void AttachEvents()
    {
        btnGenerate.Clicked += btnGenerate_Clicked;
        pickerFiltri.SelectedIndexChanged += pickerFiltri_SelectedIndexChanged;
    }

    private void btnGenerate_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(EstrattoContoPage), "btnGenerate", UserEventType.user_action);

        var task = new HTTPGetGeneraEstrattoConto();
        task.OnComplete += requestEstrattoConto_OnComplete;
        task.OnError += requestEstrattoConto_OnError;
        // Only the year's NameAs is sent. The cast assumes the picker holds AnnoScolastico items,
        // which UpdateUI ensures by binding it to _anniScolastici.
        task.NomeAs = ((AnnoScolastico)pickerFiltri.SelectedItem).NameAs;
        task.Execute();
        return;
    }

    private void requestEstrattoConto_OnError(object sender, EventArgs e)
    {

    }

    private async void requestEstrattoConto_OnComplete(object sender, EventArgs e)
    {
        var res = (HTTPGetGeneraEstrattoConto)sender;

        // The server message, if any, appears before the file step and does not stop it. Detail
        // alone decides whether the browser opens or the failure alert appears.
        if (!string.IsNullOrEmpty(res.EstrattoContoResponse.MessageToShow))
            await DisplayAlert("", res.EstrattoContoResponse.MessageToShow, "Ok");

        if (!string.IsNullOrEmpty(res.EstrattoContoResponse.Detail))
        {
            await FileManager.OpenBrowser(res.EstrattoContoResponse.Detail);
        }
        else
        {
            await DisplayAlert("Attenzione", "Impossibile aprire il file", "Ok");
        }
    }



    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // UpdateUI reads _anniScolastici, which only the completion handler fills, so this await
        // must finish after that handler has run.
        await StartGetAnniScolastici();

        UpdateUI();
    }

    private void UpdateUI()
    {

        pickerFiltri.ItemsSource = _anniScolastici;
        pickerFiltri.SelectedIndex = 0;

        // With a null or empty list no item is selected, so generation stays disabled until the
        // picker gets a selection.
        if (pickerFiltri.SelectedItem == null)
            btnGenerate.IsEnabled = false;
    }


    private async Task StartGetAnniScolastici()
    {
        var task = new HTTPGetAnniScolastici();
        task.OnComplete += requestAnniScolastici_OnComplete;
        task.OnError += requestAnniScolastici_OnError;
        await task.Execute();
        return;
    }

    private void requestAnniScolastici_OnError(object sender, EventArgs e)
    {
    }

    private void requestAnniScolastici_OnComplete(object sender, EventArgs e)
    {
        var res = (HTTPGetAnniScolastici)sender;
        _anniScolastici = res.list;
    }

    private void pickerFiltri_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (pickerFiltri.SelectedItem != null)
            btnGenerate.IsEnabled = true;
    }
}
