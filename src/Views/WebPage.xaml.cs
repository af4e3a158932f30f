/*
 * Shows a web view for the URL stored in the static field, loaded when the page first appears, and
 * lets the user close it with a back image or close button, each logged as a user action before
 * popping the page. Navigation events are written to the console. Links starting with "velmevexv5"
 * are passed to the app's own navigation handler, cancelled inside the web view, and the page is
 * closed.
 */
using System;
using com.albedex.velmevex.mobile;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using Microsoft.Maui.Controls;


namespace com.albedex.velmevex.Views;

public partial class WebPage : ContentPage
{
    /// <summary>
    /// Must be set before the page first appears, because it is read only once, in OnAppearing.
    /// </summary>
    public static string URLToOpen;

    TapGestureRecognizer imgBack_tap = new TapGestureRecognizer();

    public WebPage()
	{
        NavigationPage.SetHasNavigationBar(this, false);

        InitializeComponent();
        AttachEvents();     
	}

    void AttachEvents() {

        #pragma warning disable CS8602 /// the compiler complains for imgBack.GestureRecognizers

        /// image back
        imgBack.GestureRecognizers.Add(imgBack_tap);
        imgBack_tap.Tapped += btnBack_Clicked;

        webViewMain.Navigating += WebViewMain_Navigating;
        webViewMain.Navigated += WebViewMain_Navigated;

        btnClose.Clicked += btnClose_Clicked;

        #pragma warning restore CS8602

    }
    void btnClose_Clicked(object sender, EventArgs e)
    {

        HonestlyticsManager.RegisterEvent("WebPage", "btnClose", UserEventType.user_action);

        Navigation.PopAsync();
    }

    private  bool pFirstLoad = true;
    protected override void OnAppearing()
    {
        base.OnAppearing();


        if (pFirstLoad)
        {
            // Loading only on first appearance stops a reload when the page shows again after
            // another page is popped off it.
            webViewMain.Source = URLToOpen;
            pFirstLoad = false;
        }
    }

    void WebViewMain_Navigated(object sender, WebNavigatedEventArgs e)
    {
        Console.WriteLine("*** NAVIGATED  : " + e.Url);

    }

     void WebViewMain_Navigating(object sender, WebNavigatingEventArgs e)
    {
        Console.WriteLine("*** NAVIGATING : " + e.Url);

        // Cancelling keeps the web view from trying to load the custom scheme itself.
        if (e.Url.StartsWith("velmevexv5"))
        {

            ((App)Application.Current).ParseAndPerformNavigation(e.Url);

            e.Cancel = true; /// blocco la navigazione

            Navigation.PopAsync(); /// chiudo

        }

    }

    void btnBack_Clicked(object sender, EventArgs e)
    {

        HonestlyticsManager.RegisterEvent("WebPage", "imgBack", UserEventType.user_action);

        Navigation.PopAsync();
    }

 }
