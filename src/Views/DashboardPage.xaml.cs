/*
 * Shows a flyout page whose flyout starts closed and cannot be swiped open.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using com.albedex.velmevex.mobile.Logs;

namespace com.albedex.velmevex.Views;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DashboardPage : FlyoutPage
{
    public DashboardPage()
    {
        InitializeComponent();
        IsPresented = false;
    }


    protected override void OnAppearing()
    {
        base.OnAppearing();
        // This is set on each appearance, so swipe opening stays off.
        this.IsGestureEnabled = false;

    }
}
