/*
 * Shows two tappable boxes, one to renew an enrolment and one to start a new internal enrolment,
 * and opens an IscrizioniWebView for whichever is tapped. The constructor wires a tap recognizer
 * to each box, and each tap first records a user-action event. Renewal builds its address from
 * workspace values and navigates at once. A new enrolment runs an HTTP request and navigates only
 * from its completion handler, and only when the response reports success. The header title and
 * box visibility are reread from the workspace each time the page appears.
 */
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.ViewCells;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using Microsoft.Maui.Controls;
using System;

namespace com.albedex.velmevex.Views;

public partial class IscrizioniPage : ContentPage
{
    TapGestureRecognizer stackRinnovoIscrizioneGesture = new TapGestureRecognizer();
    TapGestureRecognizer stackNuovaIscrizioneGesture = new TapGestureRecognizer();

    public IscrizioniPage()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which creates the stack controls that the recognizers
        // are added to.
        AttachEvents();

    }
    private void AttachEvents()
    {
        this.stackRinnovoIscrizione.GestureRecognizers.Add(this.stackRinnovoIscrizioneGesture);
        this.stackRinnovoIscrizioneGesture.Tapped += this.stackRinnovoIscrizioneGesture_Tapped;

        this.stackNuovaIscrizione.GestureRecognizers.Add(this.stackNuovaIscrizioneGesture);
        this.stackNuovaIscrizioneGesture.Tapped += this.stackNuovaIscrizioneGesture_Tapped;
    }

    #region SettingGestureManagers

    private void stackNuovaIscrizioneGesture_Tapped(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(IscrizioniPage), nameof(stackNuovaIscrizione), UserEventType.user_action);

        this.StartGetNuovaIscrizioneInterna();
    }

    private void StartGetNuovaIscrizioneInterna()
    {
        // A fresh request is created on each tap. Its outcome is handled in
        // request_NuovaIscrizioneInterna_OnComplete, not here.
        HTTPGetNuovaIscrizioneInterna request = new HTTPGetNuovaIscrizioneInterna();
        request.OnComplete += this.request_NuovaIscrizioneInterna_OnComplete;
        request.OnError += this.request_NuovaIscrizioneInterna_OnError;

        request.Execute();
    }

    private void request_NuovaIscrizioneInterna_OnError(object sender, EventArgs e)
    {

    }

    private void request_NuovaIscrizioneInterna_OnComplete(object sender, EventArgs e)
    {
        // The sender is the request itself, so the response is read from it. On failure the
        // response's own message is shown and the page does not navigate.
        HTTPGetNuovaIscrizioneInterna request = sender as HTTPGetNuovaIscrizioneInterna;

        if (request.NuovaIscrizioneInternaResponse.Successful)
        {
            this.Navigation.PushAsync(new IscrizioniWebView(request.NuovaIscrizioneInternaResponse.Detail, false));
        }
        else
        {
            this.DisplayAlert("Attenzione", request.NuovaIscrizioneInternaResponse.MessageToShow, "Ok");
        }
    }

    private void stackRinnovoIscrizioneGesture_Tapped(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(IscrizioniPage), nameof(stackRinnovoIscrizione), UserEventType.user_action);

        // The bearer token is appended as a token query parameter after the renewal link.
        string url = Core.APPWorkSpace.RinnoviIscrizioneLink + "?token=" + Core.APPWorkSpace.BearerToken;
        this.Navigation.PushAsync(new IscrizioniWebView(url, true));
    }

    #endregion

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Refreshing here rather than only in the constructor lets the boxes follow workspace
        // flags that change while the page is off screen.
        this.UpdateUI();
    }

    private void UpdateUI()
    {
        //Titolo Pagina
        this.pageHeader.Title = Core.APPWorkSpace.UserConfig.Fullname;

        //Visualizzazione del box Rinnovo Iscrizione
        this.stackRinnovoIscrizione.IsVisible = Core.APPWorkSpace.RinnoviIscrizioneAbilitati;

        //Visualizzazione del box NUova Iscrizione
        this.stackNuovaIscrizione.IsVisible = Core.APPWorkSpace.NuovaIscrizioneInternaAbilitata;
    }
}
