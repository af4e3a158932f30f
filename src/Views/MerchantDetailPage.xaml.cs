/*
 * Shows one merchant's details from a static field set before navigation: either its map pin or a
 * no-map panel, plus its text labels. The constructor hides the navigation bar, loads the XAML and
 * wires the map button. Each appearance rebuilds the map and labels from SelectedMerchant, and the
 * button opens the device's map app in driving mode.
 */
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using Microsoft.Maui.Controls.Maps;

namespace com.albedex.velmevex.Views;

public partial class MerchantDetailPage : ContentPage
{
    /// <summary>
    /// Shared by all instances and read directly by OnAppearing and the click handler, so it must
    /// be set before the page appears.
    /// </summary>
    public static MerchantItem SelectedMerchant;
    public MerchantDetailPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
        // Runs after InitializeComponent because btnOpenInMap exists only once the XAML is loaded.
        AttachEvents();
    }

    public void AttachEvents()
    {
        // Attach events here
        btnOpenInMap.Clicked += BtnOpenInMap_Clicked;
    }

    private async void BtnOpenInMap_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent(typeof(MerchantDetailPage).Name, nameof(btnOpenInMap), UserEventType.user_action); // HONESTLYTICS TRACKER
        var location = new Microsoft.Maui.Devices.Sensors.Location(SelectedMerchant.MapPin.Location.Latitude, SelectedMerchant.MapPin.Location.Longitude);
        var options = new Microsoft.Maui.ApplicationModel.MapLaunchOptions { NavigationMode = Microsoft.Maui.ApplicationModel.NavigationMode.Driving };

        await Microsoft.Maui.ApplicationModel.Map.OpenAsync(location, options);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // OnAppearing runs on every return to the page, so the pins are cleared before the pin is
        // added again.
        if (SelectedMerchant.MapPin != null) // means that map has GPS coordinates
        {
            panelNoMap.IsVisible = false;
            mainMap.Pins.Clear();
            mainMap.Pins.Add(SelectedMerchant.MapPin);
            // Centres the map on the pin with a 5 km radius.
            mainMap.MoveToRegion(Microsoft.Maui.Maps.MapSpan.FromCenterAndRadius(new Microsoft.Maui.Devices.Sensors.Location(SelectedMerchant.MapPin.Location.Latitude, SelectedMerchant.MapPin.Location.Longitude), Microsoft.Maui.Maps.Distance.FromKilometers(5)));
        }
        else // no GPS coords, let's hide map
        {
            mainMap.IsVisible = false;
            // Hiding the button keeps the click handler, which reads MapPin.Location, from running
            // without a pin.
            btnOpenInMap.IsVisible = false;
            panelNoMap.IsVisible = true;
        }

        lblTitle.Text = SelectedMerchant.Description;
        lblDescription.Text = SelectedMerchant.Description;
        lblAddressDescOne.Text = SelectedMerchant.AddressDescOne;
        lblAddressDescTwo.Text = SelectedMerchant.AddressDescTwo;

    }

}
