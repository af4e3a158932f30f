/*
 * Shows the details of one invoice and lets the user pay it in the browser. Each time the page
 * appears, it fetches the invoice whose number is in the static SelectedInvoiceNumber. A
 * successful fetch stores the invoice in pInvoice and fills the labels and list. The pay button
 * builds its link from pInvoice, so it depends on that fetch having finished.
 */
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;

namespace com.albedex.velmevex.Views;

public partial class PaymentDetailPage : ContentPage
{

    /// <summary>
    /// This is static, so every instance shares it. It is read on each appearance, so it must be
    /// set before the page is shown.
    /// </summary>
    public static int SelectedInvoiceNumber = 0;
    public Entities.InvoiceItem pInvoice { get; set; }

    public PaymentDetailPage()
	{
        NavigationPage.SetHasNavigationBar(this, false);
        this.InitializeComponent();
        AttachEvents();
    }

    private void AttachEvents()
    {
        this.btnPay.Clicked += BtnPay_Clicked;
    }

    private async void BtnPay_Clicked(object? sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PaymentDetailPage", "btnPay", UserEventType.user_action); // Evento honestlytics
        // The link carries the bearer token and the loaded invoice's number as query parameters.
        string RechargeLink = Core.APPWorkSpace.UserConfig.UrlRecharge.Path + "?token=" + Core.APPWorkSpace.BearerToken + "&ID=" + pInvoice.Number.ToString();
        try
        {
            await Browser.Default.OpenAsync(RechargeLink, BrowserLaunchMode.SystemPreferred);
        }
        catch (Exception)
        {
            // An unexpected error occurred. No browser may be installed on the device.
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The fetch runs on every appearance, so the data reloads whenever the page comes back
        // into view.
        this.StartHTTPGetDettaglioFattura();
    }

    void StartHTTPGetDettaglioFattura()
    {
        HTTPGetDettaglioFattura http = new();
        http.OnComplete += HttpGetDettaglioFattura_OnComplete;
        http.InvoiceNumber = PaymentDetailPage.SelectedInvoiceNumber;
        http.Execute();
    }

    private void HttpGetDettaglioFattura_OnComplete(object? sender, EventArgs e)
    {
        HTTPGetDettaglioFattura http = (HTTPGetDettaglioFattura)sender;
        // If the fetch fails, pInvoice and the UI keep their previous state and no message is
        // shown.
        if (http.Result)
        {
            this.pInvoice = http.Invoice;
            UpdateUI();
        }
    }

    void UpdateUI()
    {
        // The completion callback may run off the UI thread, so the controls are updated on the
        // main thread. The returned task is discarded.
        _ = MainThread.InvokeOnMainThreadAsync(() =>
        {

            this.lblNumber.Text = "Dettaglio fattura N° " + this.pInvoice.Number;
            this.lblAmount.Text = "euro " + this.pInvoice.Amount;
            this.lblIssueDate.Text = "Data emissione: " + this.pInvoice.IssueDate;
            this.lblExpireDate.Text = "Data scadenza: " + this.pInvoice.ExpirationDate;
            // A paid invoice shows a green amount and hides the pay button. Any other status shows
            // a red amount and shows the button.
            if (this.pInvoice.Status == Entities.InvoiceStatus.Paid)
            {
                this.lblAmount.TextColor = Colors.Green;
                this.btnPay.IsVisible = false;
            }
            else
            {
                this.lblAmount.TextColor = Colors.Red;
                this.btnPay.IsVisible = true;
            }

            lstDetails.ItemsSource = this.pInvoice.Details;


        });
    }
}
