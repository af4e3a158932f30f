#pragma warning disable CS0108
using System;

namespace com.albedex.velmevex.Views;

public partial class CancellationPage : global::Microsoft.Maui.Controls.ContentPage
{

/// <summary>
/// Only None, P, A, C (d) and R (x) assign this. S and N leave the earlier value, but they also
/// clear pTodayActive, so it is not sent.
/// </summary>
private com.albedex.velmevex.HTTP.CancellationPurposes pTodayAction;
/// <summary>
/// These flags gate the tap handlers and are recomputed by UpdateUI on every OnAppearing.
/// </summary>
private bool pTodayActive = false;
private bool pActivateActive = false;
private bool pDeactivateActive = false;
private bool pWhiteActive = false;
/// <summary>
/// Set by the caller before this page is pushed. UpdateUI, every tap handler and the request all
/// read it without a null check.
/// </summary>
public static com.albedex.velmevex.Entities.MovementPresenceItem SelectedMovementPresence;

private global::Microsoft.Maui.Controls.TapGestureRecognizer today_tap = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
private global::Microsoft.Maui.Controls.TapGestureRecognizer white_tap = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
private global::Microsoft.Maui.Controls.TapGestureRecognizer activate_tap = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
private global::Microsoft.Maui.Controls.TapGestureRecognizer deactivate_tap = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
public CancellationPage()
{
global::Microsoft.Maui.Controls.NavigationPage.SetHasNavigationBar(this, false);

InitializeComponent();
// Must follow InitializeComponent, because the frames it wires up are created there.
AttachEvents();
}
private void AttachEvents()
{
frameToday.GestureRecognizers.Add(today_tap);
today_tap.Tapped += Today_tap_Tapped;

frameWhite.GestureRecognizers.Add(white_tap);
white_tap.Tapped += White_tap_Tapped;

frameActivate.GestureRecognizers.Add(activate_tap);
activate_tap.Tapped += Activate_tap_Tapped;

frameDeactivate.GestureRecognizers.Add(deactivate_tap);
deactivate_tap.Tapped += Deactivate_tap_Tapped;

btnCancellationBack.Clicked += btnCancellationBack_Clicked;
}

void btnCancellationBack_Clicked(object? sender, System.EventArgs e)
{
com.albedex.velmevex.mobile.Logs.HonestlyticsManager.RegisterEvent("CancellationPage", "btnCancellationBack", com.albedex.velmevex.mobile.Logs.Entities.UserEventType.user_action);
Navigation.PopAsync();
}

void Today_tap_Tapped(object? sender, EventArgs e)
{
// The event is logged before the active flag is checked, so taps on disabled options are still
// recorded. R and S are both logged as "cancellazione".
string logevent = "disdetta_giornaliera";
if (CancellationPage.SelectedMovementPresence.RecordType == com.albedex.velmevex.Entities.RecordTypes.R || CancellationPage.SelectedMovementPresence.RecordType == com.albedex.velmevex.Entities.RecordTypes.S)
{
    logevent = "cancellazione";
}
com.albedex.velmevex.mobile.Logs.HonestlyticsManager.RegisterEvent("CancellationPage", logevent, com.albedex.velmevex.mobile.Logs.Entities.UserEventType.user_action);
if (pTodayActive)
    StartHTTPPostDisdetta(this.pTodayAction);
}

void Activate_tap_Tapped(object? sender, EventArgs e)
{
com.albedex.velmevex.mobile.Logs.HonestlyticsManager.RegisterEvent("CancellationPage", "activate_tap", com.albedex.velmevex.mobile.Logs.Entities.UserEventType.user_action);
if (pActivateActive)
    StartHTTPPostDisdetta(com.albedex.velmevex.HTTP.CancellationPurposes.a);
}

void Deactivate_tap_Tapped(object? sender, EventArgs e)
{
com.albedex.velmevex.mobile.Logs.HonestlyticsManager.RegisterEvent("CancellationPage", "deactivate_tap", com.albedex.velmevex.mobile.Logs.Entities.UserEventType.user_action);
if (pDeactivateActive)
    StartHTTPPostDisdetta(com.albedex.velmevex.HTTP.CancellationPurposes.s);
}

void White_tap_Tapped(object? sender, EventArgs e)
{
com.albedex.velmevex.mobile.Logs.HonestlyticsManager.RegisterEvent("CancellationPage", "white_tap", com.albedex.velmevex.mobile.Logs.Entities.UserEventType.user_action);
// This checks BookWhite again, and R, S and N also clear pWhiteActive, so both conditions must
// hold.
if (com.albedex.velmevex.Core.APPWorkSpace.UserConfig.BookWhite && pWhiteActive)
    StartHTTPPostDisdetta(com.albedex.velmevex.HTTP.CancellationPurposes.b);
}
protected override void OnAppearing()
{
base.OnAppearing();
UpdateUI();
}

void UpdateUI()
{
// Italian day name and abbreviated month, upper-cased. The same conversion is used for the day
// sent in the request.
lblCancellationDate.Text = DateUtilities.ConvertToGregorianCalendar(CancellationPage.SelectedMovementPresence.Day).ToString("dddd dd/MMM", System.Globalization.CultureInfo.GetCultureInfo("it-IT")).ToUpper();

// This is set before the switch so that R, S and N can override it.
if (com.albedex.velmevex.Core.APPWorkSpace.UserConfig.BookWhite)
{
    imgWhite.Source = "white.png";
    pWhiteActive = true;
}
else
{
    imgWhite.Source = "white_disable.png";
    pWhiteActive = false;
}

// A RecordType with no case leaves the flags and images from the previous call, or the initial
// false values.
switch (CancellationPage.SelectedMovementPresence.RecordType)
{
    case com.albedex.velmevex.Entities.RecordTypes.None:
    case com.albedex.velmevex.Entities.RecordTypes.P:
        lblCancToday.Text = "Disdetta giornaliera";
        imgCancToday.Source = "calendar.png";
        pTodayActive = true;
        pTodayAction = com.albedex.velmevex.HTTP.CancellationPurposes.d;
        pActivateActive = false;
        pDeactivateActive = true;
        imgActivate.Source = "activate_disable.png";
        imgDeactivate.Source = "deactivate.png";
        break;

    case com.albedex.velmevex.Entities.RecordTypes.A:
    case com.albedex.velmevex.Entities.RecordTypes.C:
        lblCancToday.Text = "Disdetta giornaliera";
        imgCancToday.Source = "calendar.png";
        pTodayActive = true;
        pTodayAction = com.albedex.velmevex.HTTP.CancellationPurposes.d;
        pActivateActive = false;
        pDeactivateActive = true;
        imgCancToday.Source = "calendar.png";
        imgActivate.Source = "activate_disable.png";
        imgDeactivate.Source = "deactivate.png";
        break;

    case com.albedex.velmevex.Entities.RecordTypes.R:
        lblCancToday.Text = "cancellazione";
        imgCancToday.Source = "cancellation.png";
        pTodayActive = true;
        pTodayAction = com.albedex.velmevex.HTTP.CancellationPurposes.x;
        pActivateActive = false;
        pDeactivateActive = false;
        pWhiteActive = false;
        imgCancToday.Source = "cancellation.png";
        imgActivate.Source = "activate_disable.png";
        imgDeactivate.Source = "deactivate_disable.png";
        imgWhite.Source = "white_disable.png";
        break;

    case com.albedex.velmevex.Entities.RecordTypes.S:
        lblCancToday.Text = "cancellazione";
        imgCancToday.Source = "cancellation.png";
        pTodayActive = false;
        pActivateActive = true;
        pDeactivateActive = false;
        pWhiteActive = false;
        imgCancToday.Source = "cancellation_disable.png";
        imgActivate.Source = "activate.png";
        imgDeactivate.Source = "deactivate_disable.png";
        imgWhite.Source = "white_disable.png";
        break;

    // The label text is not set here, so it keeps whatever it showed before.
    case com.albedex.velmevex.Entities.RecordTypes.N:
        pTodayActive = false;
        pActivateActive = false;
        pDeactivateActive = false;
        pWhiteActive = false;
        imgCancToday.Source = "cancellation_disable.png";
        imgActivate.Source = "activate_disable.png";
        imgDeactivate.Source = "deactivate_disable.png";
        imgWhite.Source = "white_disable.png";
        break;
}

// This unsubscribes the handlers; the flags stay set. AttachEvents runs only in the constructor,
// so the options remain dead for this page instance even if the state later becomes active.
if (!com.albedex.velmevex.Core.APPWorkSpace.UserConfig.IsStatoAttivo)
{
    frmNoAvailable.IsVisible = true;
    lbErrorInfo.Text = com.albedex.velmevex.Core.APPWorkSpace.UserConfig.StateDescrizione + ": tutte le opzioni sono disabilitate";
    imgCancToday.Source = "cancellation_disable.png";
    imgActivate.Source = "activate_disable.png";
    imgDeactivate.Source = "deactivate_disable.png";
    imgWhite.Source = "white_disable.png";
    today_tap.Tapped -= Today_tap_Tapped;
    white_tap.Tapped -= White_tap_Tapped;
    activate_tap.Tapped -= Activate_tap_Tapped;
    deactivate_tap.Tapped -= Deactivate_tap_Tapped;
}
}

/// <summary>
/// A new request object is created on each tap. Its handlers are attached before Execute so that
/// the completion is not missed.
/// </summary>
void StartHTTPPostDisdetta(com.albedex.velmevex.HTTP.CancellationPurposes purpose)
{
com.albedex.velmevex.HTTP.HTTPPostDisdetta httpPostDisdetta = new com.albedex.velmevex.HTTP.HTTPPostDisdetta();
httpPostDisdetta.OnComplete += HttpPostDisdetta_OnComplete;
httpPostDisdetta.OnError += HttpPostDisdetta_OnError;
httpPostDisdetta.Day = DateUtilities.ConvertToGregorianCalendar(CancellationPage.SelectedMovementPresence.Day);
httpPostDisdetta.Purpose = purpose;
httpPostDisdetta.Execute();
}

async void HttpPostDisdetta_OnComplete(object? sender, EventArgs e)
{
com.albedex.velmevex.HTTP.HTTPPostDisdetta httpPostDisdetta = (com.albedex.velmevex.HTTP.HTTPPostDisdetta)sender;
// On success the page closes; otherwise the server's message is shown and the page stays open.
if (httpPostDisdetta.Result)
{
    await this.Navigation.PopAsync();
}
else
{
    await DisplayAlert("Operazione non riuscita", httpPostDisdetta.MessageToShow, "OK");
}
}

/// <summary>
/// The page stays open, and no detail from the error is shown.
/// </summary>
void HttpPostDisdetta_OnError(object? sender, EventArgs e)
{
DisplayAlert("Operazione non riuscita", "Errore generico", "OK");
}
}
