/*
 * Shows a list of communications fetched over HTTP each time the page appears, and opens a detail
 * page when an item is tapped. A completion event delivers the fetched list, which is bound to the
 * list control on the main thread. The tapped item reaches the detail page through a static
 * property set before navigation.
 */
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using Microsoft.Maui.Controls;
using System.Collections.Generic;

namespace com.albedex.velmevex.Views;

public partial class CommunicationsPage : ContentPage
{
    List<CommunicationItem> Communications;
    public CommunicationsPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            AttachEvents();
        }

    public void AttachEvents()
    {
        this.lstCommunications.ItemTapped += lstCommunications_ItemTapped;

    }

    private void lstCommunications_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        HonestlyticsManager.RegisterEvent("CommunicationsPage", "lstCommunications", UserEventType.user_action);

        if (e.Item != null)
        {

            // The detail page reads this static property, so it must be set before that page is
            // created and pushed.
            CommunicationDetailPage.SelectedCommunication = (CommunicationItem)e.Item;

            Navigation.PushAsync(new CommunicationDetailPage());
        }
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        StartHTTPGetComunicazioni();
    }

    private void StartHTTPGetComunicazioni()
    {
        HTTPGetComunicazioni httpGetComunicazioni = new HTTPGetComunicazioni();
        httpGetComunicazioni.OnComplete += HttpGetComunicazioni_OnComplete;
        httpGetComunicazioni.Execute();       
    }

    private void HttpGetComunicazioni_OnComplete(object sender, System.EventArgs e)
    {
        var httpGetComunicazioni = (HTTPGetComunicazioni)sender;

        // When the request fails, the list keeps whatever it showed before.
        if (httpGetComunicazioni.Result)
        {
            // Controls must be updated on the main thread, so the list is bound there.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                Communications = httpGetComunicazioni.Communications;
                this.lstCommunications.ItemsSource = Communications;
            });
        }

    }

}
