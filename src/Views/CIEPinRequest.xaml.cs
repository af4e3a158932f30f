/*
 * Collects a CIE PIN and hands it on, either when eight characters are typed or when the button is
 * pressed. On iOS the PIN goes to the ICieID service taken from the MAUI container, which then
 * starts. On other platforms it goes, with setUrl, into static members of CIEWebPage before that
 * page is pushed.
 */
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.Services;


namespace com.albedex.velmevex.Views;

public partial class CIEPinRequest : ContentPage
{

    /// <summary>
    /// Static, so it is shared by every instance and must be assigned before a non-iOS hand-off.
    /// </summary>
    public static string setUrl { get; set; }
    public CIEPinRequest()
    {
        InitializeComponent();
        btnPin.Clicked += btnPin_Clicked;
        CIEPin.TextChanged += CIEPin_TextChanged;
    }

    private void CIEPin_TextChanged(object? sender, TextChangedEventArgs e)
    {
        // The hand-off fires each time the length becomes exactly 8, so deleting a character and
        // retyping it triggers it again.
        if (CIEPin.Text.Length == 8)
        {
            this.btnPin.IsEnabled = true;
            CIEPin.Unfocus();
            OpenCie();
        }
    }

    private async void OpenCie()
    {

        if (Device.RuntimePlatform == "iOS")
        {
            var serviceProvider = this.Handler.MauiContext.Services;
            ICieID cieId = serviceProvider.GetService<ICieID>();
            cieId.PinCie = this.CIEPin.Text;
            cieId.Start();

        }
        else
        {
            // These static values are set before constructing the page.
            CIEWebPage.URLToOpen = setUrl;
            CIEWebPage.PinCie = this.CIEPin.Text;
            await Navigation.PushAsync(new CIEWebPage());
        }
    }

    private async void btnPin_Clicked(object sender, EventArgs e)
    {

        // Only the button path records this event; the automatic path does not.
        HonestlyticsManager.RegisterEvent("CIEPinRequest", "btnPin", UserEventType.user_action);

        if (Device.RuntimePlatform == "iOS")
        {
            var serviceProvider = this.Handler.MauiContext.Services;
            ICieID cieId = serviceProvider.GetService<ICieID>();
            cieId.PinCie = this.CIEPin.Text;
            cieId.Start();

        }
        else
        {
            CIEWebPage.URLToOpen = setUrl;
            CIEWebPage.PinCie = this.CIEPin.Text;
            await Navigation.PushAsync(new CIEWebPage());
        }


    }

}
