using com.albedex.velmevex.Core;
using com.albedex.velmevex.Core.Helpers;
using com.albedex.velmevex.PopPages;
using com.albedex.velmevex.ViewCells;



namespace com.albedex.velmevex.Views;

public partial class PaymentsPage : ContentPage
{
    public PaymentsPage()
    {
        Padding = 0;
        Title = "Payments";
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        LoadData();
        APPGlobals.NotificationService.ReframeAll(this, true);
    }

    async Task LoadData()
    {
        wroContent.Content = new wroLoading("Loading payments");
        // Request and callback are not awaited, so the loader stays up until the callback swaps
        // wroContent.Content; a fresh request runs each time the page appears.
        new Core.Services.AzureService(APPGlobals.BearerToken).GetList<dynamic, dynamic>("/RwaUsers/OwnerPortalProvider/Payments", null, (res, items) =>
        {
            dynamic results = res;
            // Success is tested against the string "true", so a boolean true from the response
            // does not take this branch.
            if (results.success == "true")
            {
                // Rates replaces the list the service passed in only when present; otherwise the
                // callback's own items are shown.
                if (results.data.Rates != null)
                    items = results.data.Rates;

                ListView lvwMain = new ListView();
                // Each row is four labels bound by name to Number, Amount, IssueDate and Period on
                // the item.
                lvwMain.ItemTemplate = new DataTemplate(() =>
                {
                    Label lblNumber = new Label { };
                    lblNumber.SetBinding(Label.TextProperty, new Binding("Number", stringFormat: @"Fattura n° {0}"));
                    lblNumber.SetValue(Label.TextColorProperty, new Color(32, 32, 32));
                    lblNumber.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    lblNumber.HorizontalOptions = LayoutOptions.FillAndExpand;
                    lblNumber.HorizontalTextAlignment = TextAlignment.Start;
                    Label lblAmount = new Label { };
                    // With the N format a number such as 1234.5 shows as "€ 1,234.50" under an
                    // English culture; separators follow the current culture.
                    lblAmount.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: "€ {0:N}"));
                    lblAmount.SetValue(Label.TextColorProperty, new Color(80, 80, 80));
                    lblAmount.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    lblAmount.HorizontalOptions = LayoutOptions.FillAndExpand;
                    lblAmount.HorizontalTextAlignment = TextAlignment.Start;
                    Label lblIssueDate = new Label { };
                    lblIssueDate.SetBinding(Label.TextProperty, new Binding("IssueDate", stringFormat: "Del {0:N}"));
                    lblIssueDate.SetValue(Label.TextColorProperty, new Color(80, 80, 80));
                    lblIssueDate.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    lblIssueDate.HorizontalOptions = LayoutOptions.FillAndExpand;
                    lblIssueDate.HorizontalTextAlignment = TextAlignment.Start;
                    Label lblPeriod = new Label { };
                    lblPeriod.SetBinding(Label.TextProperty, new Binding("Period", stringFormat: "Periodo {0:N}"));
                    lblPeriod.SetValue(Label.TextColorProperty, new Color(80, 80, 80));
                    lblPeriod.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    lblPeriod.HorizontalOptions = LayoutOptions.FillAndExpand;
                    lblPeriod.HorizontalTextAlignment = TextAlignment.Start;
                    StackLayout slaMain = new StackLayout { Spacing = 0, Margin = new Thickness(0, 5, 0, 5), BackgroundColor = Colors.White };
                    slaMain.Children.Add(lblNumber);
                    slaMain.Children.Add(lblAmount);
                    slaMain.Children.Add(lblIssueDate);
                    slaMain.Children.Add(lblPeriod);

                    return new ViewCell
                    {
                        View = new Frame { Margin = new Thickness(30, 5, 30, 5), BackgroundColor = Colors.White, HasShadow = false, Content = slaMain },
                    };
                });
                // The list setup and content swap are posted to the main thread because the
                // callback may run off it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    lvwMain.SeparatorColor = Colors.White;
                    lvwMain.SeparatorVisibility = SeparatorVisibility.None;
                    lvwMain.ItemsSource = items;
                    lvwMain.BackgroundColor = Colors.Transparent;
                    lvwMain.HasUnevenRows = true;
                    // A RowHeight of -1 together with HasUnevenRows lets each row size to its four
                    // labels.
                    lvwMain.RowHeight = -1;
                    lvwMain.IsRefreshing = false;

                    // An empty result shows the no-data view instead of an empty list.
                    if (items.Count == 0)
                        wroContent.Content = new wroNoData("No paymets yet");
                    else
                        wroContent.Content = lvwMain;

                });
            }
            else
            {
                // The failure branch sets wroContent.Content directly, without posting to the main
                // thread as the success branch does.
                APPGlobals.ErrorBox.Show(results.message.ToString());
                wroContent.Content = new wroNoData("No paymets yet");
            }
        });
    }
}
