/*
 * Shows a prepaid balance with a filterable list of recharges or, for postpaid accounts, lists of
 * unpaid and paid invoices. OnAppearing picks the mode from the user config's management type,
 * paints the balance and starts one request; that request's completion handler fills the matching
 * lists. The refresh button fetches the user config again and repaints the balance, showing a
 * working indicator in place of the button until a handler runs. The Recharges field is shared
 * between the recharge loader and the picker filter. Tapping an invoice hands its number to the
 * detail page through a static property before pushing the page.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.ViewCells;
using com.albedex.daylunch.Core;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace com.albedex.velmevex.Views;

[XamlFilePath("Views\\PaymentsPage.xaml")]
public partial class PaymentsPage : ContentPage
{
    public PaymentsPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);

        this.InitializeComponent();
        // Handlers are attached only after InitializeComponent, because the named controls do not
        // exist before it.
        AttachEvents();
    }

    void AttachEvents()
    {
        lstPaid.ItemTapped += lstPaid_ItemTapped;
        lstUnpaid.ItemTapped += lstUnpaid_ItemTapped;

        btnRechargeNow.Clicked += BtnRechargeNow_Clicked;
        btnRefresh.Clicked += BtnRefresh_Clicked;

        pickerFiltri.SelectedIndexChanged += pickerFiltri_SelectedIndexChanged;
    }

    /// <summary>
    /// Holds the recharges newest first, as built by HttpGetRicariche_OnComplete; the picker filter
    /// always starts from this full list.
    /// </summary>
    List<RechargeItem> Recharges;
    List<InvoiceItem> Invoices;
    private void pickerFiltri_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (pickerFiltri.SelectedItem == null)
            return;

        // "TUTTI" is the entry added next to the service names in HttpGetRicariche_OnComplete;
        // choosing it shows every recharge again.
        if (pickerFiltri.SelectedItem.ToString() == "TUTTI")
        {
            // Clearing the source first makes the list rebuild even though the same list instance
            // is assigned again.
            lstRecharges.ItemsSource = null;
            lstRecharges.ItemsSource = Recharges;
        }
        else
        {
            // Matches on the exact Service string shown in the picker.
            var filtered = Recharges.Where(x => x.Service == pickerFiltri.SelectedItem.ToString()).ToList();
            lstRecharges.ItemsSource = null;
            lstRecharges.ItemsSource = filtered;
        }
    }

    private void BtnRefresh_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PaymentsPage", "btnRefresh", UserEventType.user_action);
        btnRefreshWorking.IsVisible = true;
        btnRefresh.IsVisible = false;
        StartHTTPGetUserConfig();
    }

    private async void StartHTTPGetUserConfig()
    {
        HTTPGetUserConfig request = new HTTPGetUserConfig();
        request.OnComplete += HttpGetUserConfig_OnCompleteAsync;
        // Errors go to the same handler, so the refresh button comes back after a failure too;
        // Result is then checked before the balance is repainted.
        request.OnError += HttpGetUserConfig_OnCompleteAsync;
        LoginData data = LoginData.GetLoginData();
        request.Username = data.Username;
        request.Password = data.Password;
        request.CityCode = data.CityCode;
        request.Token = data.Token;

        await Task.Delay(500);

        request.Execute();
    }

    void HttpGetUserConfig_OnCompleteAsync(object sender, EventArgs e)
    {
        if (((HTTPGetUserConfig)sender).Result)
        {
            var balance = APPWorkSpace.UserConfig.Balance;
            // For example, a balance of -3.5 with ServizioSaldo "X" gives "€ -3.50 Saldo X"; when
            // ServizioSaldo is null or empty, nothing is appended.
            lblPrepaidAmount.Text = "€ " + balance.ToString("0.00") + " Saldo" + (!string.IsNullOrEmpty(APPWorkSpace.UserConfig.ServizioSaldo) ? " " + APPWorkSpace.UserConfig.ServizioSaldo : "");

            // A balance of exactly zero counts as non-negative and is shown green.
            if (balance >= 0)
            {
                framePrepaidAmount.BackgroundColor = Color.FromHex("D4EDDA");
                lblPrepaidAmount.TextColor = Colors.Green;
            }
            else
            {
                framePrepaidAmount.BackgroundColor = Color.FromHex("F8D7DA");
                lblPrepaidAmount.TextColor = Color.FromHex("721C24");
            }
        }

        btnRefreshWorking.IsVisible = false;
        btnRefresh.IsVisible = true;
    }

    private void lstUnpaid_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PaymentsPage", "lstUnpaid_ItemTapped", UserEventType.user_action);

        if (e.Item != null)
        {
            // The detail page reads this static value, so it must be set before the new page is
            // created and pushed.
            PaymentDetailPage.SelectedInvoiceNumber = ((InvoiceItem)e.Item).Number;
            Navigation.PushAsync(new PaymentDetailPage());
        }
    }

    private void lstPaid_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PaymentsPage", "lstPaid_ItemTapped", UserEventType.user_action);

        if (e.Item != null)
        {
            PaymentDetailPage.SelectedInvoiceNumber = ((InvoiceItem)e.Item).Number;
            Navigation.PushAsync(new PaymentDetailPage());
        }
    }

    private async void BtnRechargeNow_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PaymentsPage", "btnRechargeNow", UserEventType.user_action);

        // The bearer token is sent to the recharge URL as a query parameter and opened in the
        // system browser.
        await Browser.OpenAsync(APPWorkSpace.UserConfig.UrlRecharge.Path + "?token=" + APPWorkSpace.BearerToken, BrowserLaunchMode.SystemPreferred);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        StartGetVideo();

        // Every management type other than Postpaid gets the prepaid layout.
        if (APPWorkSpace.UserConfig.ApplicationManagementType != Entities.ApplicationManagementTypes.Postpaid)
        {
            Title = "Pagamenti";
            prepaid.IsVisible = true;
            postpaid.IsVisible = false;

            var balance = APPWorkSpace.UserConfig.Balance;
            lblPrepaidAmount.Text = "€ " + balance.ToString("0.00") + " Saldo" + (!string.IsNullOrEmpty(APPWorkSpace.UserConfig.ServizioSaldo)?" " + APPWorkSpace.UserConfig.ServizioSaldo:"");

            if (balance >= 0)
            {
                framePrepaidAmount.BackgroundColor = Color.FromHex("D4EDDA");
                lblPrepaidAmount.TextColor = Colors.Green;
            }
            else
            {
                framePrepaidAmount.BackgroundColor = Color.FromHex("F8D7DA");
                lblPrepaidAmount.TextColor = Color.FromHex("721C24");
            }

            // Recharges and the picker's choices are filled only once this request succeeds.
            StartHTTPGetRicariche();
        }
        else
        {
            Title = "Fatture";
            prepaid.IsVisible = false;
            postpaid.IsVisible = true;

            StartHTTPGetFatture();
        }
    }

    #region GetVideo

    void StartGetVideo()
    {
        GetVideo request = new GetVideo();
        request.OnComplete += requestGetVideo_OnComplete;
        // The same section name is set on the header in AvailableIconVideo when videos are found.
        request.Sezione = "pagamenti";
        request.Execute();
    }

    void requestGetVideo_OnComplete(object sender, EventArgs e)
    {
        var request = sender as GetVideo;

        AvailableIconVideo(request.VideoVelmeVex);
    }

    void AvailableIconVideo(List<VideoTutorial> videos)
    {
        // The list is stored even when it is null or empty; only VideoSection decides whether the
        // video section is set.
        this.pageHeader.VideoVelmeVex = videos;
        if (videos == null)
        {
            this.pageHeader.VideoSection = null;
            return;
        }
        if (videos.Count == 0)
        {
            this.pageHeader.VideoSection = null;
            return;
        }


        this.pageHeader.VideoSection = "pagamenti";
    }
    #endregion

    private void StartHTTPGetRicariche()
    {
        HTTPGetRicariche request = new HTTPGetRicariche();
        request.OnComplete += HttpGetRicariche_OnComplete;
        request.Execute();
    }

    private void HttpGetRicariche_OnComplete(object sender, EventArgs e)
    {
        var result = (HTTPGetRicariche)sender;
        if (result.Result == true)
        {
            Recharges = new List<RechargeItem>();
            // Sorting ascending by DataDate and inserting each item at the front leaves the list
            // newest first: dates 1, 2, 3 become 3, 2, 1.
            foreach (var item in result.Recharges.OrderBy(x => x.DataDate))
            {
                Recharges.Insert(0, item);
            }

            List<string> lstServices = new List<string>();
            // Collects each distinct Service once, in order of first appearance, before they are
            // sorted below.
            for (int i = 0; i < Recharges.Count; i++)
            {
                if (!lstServices.Contains(Recharges[i].Service))
                    lstServices.Add(Recharges[i].Service);
            }

            // "TUTTI" is sorted together with the service names, so it is not necessarily the
            // first choice in the picker.
            lstServices.Add("TUTTI");
            this.pickerFiltri.ItemsSource = lstServices.OrderBy(x => x).ToList();
            // A failed request leaves the list, the picker and Recharges as they were.
            lstRecharges.ItemsSource = Recharges;
        }
    }

    private void StartHTTPGetFatture()
    {
        HTTPGetFatture request = new HTTPGetFatture();
        request.OnComplete += HttpGetFatture_OnComplete;
        request.Execute();
    }

    private void HttpGetFatture_OnComplete(object sender, EventArgs e)
    {
        var result = (HTTPGetFatture)sender;

        if (result.Result == true)
        {
            // The invoice field and both lists are updated on the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Invoices = result.Invoices;
                // Invoices with a status other than Unpaid or Paid appear in neither list.
                lstUnpaid.ItemsSource = Invoices.FindAll(x => x.Status == InvoiceStatus.Unpaid);
                lstPaid.ItemsSource = Invoices.FindAll(x => x.Status == InvoiceStatus.Paid);
            });
        }
    }
}
