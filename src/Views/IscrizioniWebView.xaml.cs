using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;

namespace com.albedex.velmevex.Views;

/// <summary>
/// The enrolment portal: a new enrolment, or the renewal of an existing one.
/// </summary>
public partial class IscrizioniWebView : ContentPage
{
    public IscrizioniWebView(string url, bool renewal)
    {
        InitializeComponent();
        lblTitle.Text = renewal ? "Rinnovo Iscrizione" : "Nuova Iscrizione";
        btnClose.Clicked += btnClose_Clicked;
        webMain.Source = url;
    }

    private void btnClose_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(nameof(IscrizioniWebView), nameof(btnClose), UserEventType.user_action);
        Navigation.PopAsync();
    }
}
