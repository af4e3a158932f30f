/*
 * Lists access delegates and lets the user add, edit or remove them. When the page appears, it
 * subscribes to the App's update and delete selection events and requests SPID info. When that
 * request completes, the page shows or hides the add button from
 * APPWorkSpace.AbilitaAggiuntaDelegati and then chains a request for the delegate list, which
 * fills lstDelegates. A confirmed delete sends a removal request and reloads the list once a
 * message comes back. Add and edit push DelegatesPageUpdate: -1 with true for a new delegate, or
 * the parsed delegate id with false for an existing one.
 */
using com.albedex.velmevex.Core;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.ViewCells;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices.Sensors;
using System;

namespace com.albedex.velmevex.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DelegatesPage : ContentPage
{
    public DelegatesPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();

        // Only the add button is wired here; the delegate selection events are wired in
        // OnAppearing.
        AttachEvents();
    }

    public void AttachEvents()
    {
        btnAddDelegate.Clicked += btnAddDelegate_Clicked;
    }

    private async void App_DelegatoAccessoDeleteSelezionato(DelegatoAccesso delegatoAccesso)
    {
        HonestlyticsManager.RegisterEvent("DelegatesPage", "delegatoAccesso_elimina", UserEventType.user_action);

        // The dialog returns true only when the user picks Elimina; any other answer sends
        // nothing.
        var result = await DisplayAlert("Attenzione", "Desidere eliminare " + delegatoAccesso.Fullname + " come delegato?", "Elimina", "No");
        if (result)
        {
            HonestlyticsManager.RegisterEvent("DelegatesPage", "btnDeleteDelegate_confirmed", UserEventType.user_action);

            HTTPRemoveDelegatoAccesso request = new HTTPRemoveDelegatoAccesso();
            request.Delegato = delegatoAccesso;
            request.OnComplete += request_remove_OnComplete;
            request.Execute();
        }
    }

    private async void request_remove_OnComplete(object sender, EventArgs e)
    {
        HTTPRemoveDelegatoAccesso request = sender as HTTPRemoveDelegatoAccesso;

        // The list is reloaded only when the response carries a message; a null or empty message
        // leaves the current list on screen.
        if (!String.IsNullOrEmpty(request.MessageToShow))
        {
            await DisplayAlert("Avviso", request.MessageToShow, "Ok");
            UpdateUI();
        }
    }

    private async void UpdateUI()
    {
        // Clearing the source first empties the list while the new request runs.
        lstDelegates.ItemsSource = null;

        HTTPGetDelegatiAccesso request = new HTTPGetDelegatiAccesso();
        request.OnComplete += request_OnComplete;
        await request.Execute();
    }

    private void btnAddDelegate_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("DelegatesPage", "btnAddDelegate", UserEventType.user_action);

        Navigation.PushAsync(new DelegatesPageUpdate(-1, true));
    }

    private void App_DelegatoAccessoUpdateSelezionato(DelegatoAccesso delegatoAccesso)
    {
        HonestlyticsManager.RegisterEvent("DelegatesPage", "delegatoAccesso_update", UserEventType.user_action);

        // The Id is held as a string and parsed here; a non-numeric id makes int.Parse throw.
        Navigation.PushAsync(new DelegatesPageUpdate(int.Parse(delegatoAccesso.Id), false));
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The handlers on the shared App instance are attached only while this page is shown, so a
        // closed DelegatesPage no longer reacts to them.
        mobile.App app = (mobile.App)Application.Current;
        app.DelegatoAccessoUpdateSelezionato += App_DelegatoAccessoUpdateSelezionato;
        app.DelegatoAccessoDeleteSelezionato += App_DelegatoAccessoDeleteSelezionato;

        HTTPGetInfoSpid request = new HTTPGetInfoSpid();
        request.CityCode = APPWorkSpace.GetCityCode();

        request.OnComplete += HTTPGetInfoSpid_OnComplete;

        await request.Execute();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        mobile.App app = (mobile.App)Application.Current;
        // Removing the same handlers undoes the subscriptions made in OnAppearing, so each appear
        // and disappear pair leaves the App's handler lists unchanged.
        app.DelegatoAccessoUpdateSelezionato -= App_DelegatoAccessoUpdateSelezionato;
        app.DelegatoAccessoDeleteSelezionato -= App_DelegatoAccessoDeleteSelezionato;
    }

    private async void HTTPGetInfoSpid_OnComplete(object sender, EventArgs e)
    {
        if (!APPWorkSpace.AbilitaAggiuntaDelegati)
        {
            this.btnAddDelegate.IsVisible = false;
        }
        else
        {
            this.btnAddDelegate.IsVisible = true;
        }

        HTTPGetDelegatiAccesso request = new HTTPGetDelegatiAccesso();
        request.OnComplete += request_OnComplete;
        await request.Execute();
    }

    private void request_OnComplete(object sender, EventArgs e)
    {
        HTTPGetDelegatiAccesso request = sender as HTTPGetDelegatiAccesso;
        // The received collection replaces the list's items directly.
        lstDelegates.ItemsSource = request.Delegates;
    }
}
