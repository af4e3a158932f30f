/*
 * Shows a modal consent page with one card per tracking category, each holding a title, a
 * description and a switch, all built in code the first time the page appears. OnAppearing fills
 * _items, and GeneratePrivacyPolicyFrames turns each item into a card in MainStack whose switch is
 * bound to that item's Checked. The Continue handler reads those same items, so the page must have
 * appeared before Continue is tapped. Continue saves one flag, may start analytics and closes the
 * modal, while Close only closes it.
 */
using System.Diagnostics;

namespace com.albedex.velmevex.mobile.Views.PrivacyPolicy;

public partial class PrivacyPolicy : ContentPage
{
    /// <summary>
    /// Null until the first OnAppearing, and that null check is what limits card building to one
    /// run.
    /// </summary>
    private List<PrivacyPolicyItem> _items;

    public PrivacyPolicy()
    {
        InitializeComponent();
        // The handlers are attached once here, so each tap fires its handler once however often
        // the page reappears.
        AttachEvents();
    }

    private void AttachEvents()
    {
        btnClose.Clicked += BtnClose_Clicked;
        btnContinue.Clicked += BtnContinue_Clicked;
    }

    private void BtnContinue_Clicked(object? sender, EventArgs e)
    {
        // Saving stores the choice under "privacy_policy": "1" when a switch is on, "0" when all
        // are off.
        bool consent = _items.Any(i => i.Checked);
        // Only a single flag is stored, not the individual choices: with only Marketing on, Any is
        // true and "1" is saved, just as it would be with all three on.
        Preferences.Set("privacy_policy", consent ? "1" : "0");
        // Analytics starts only on this path and only with consent. Closing leaves the preference
        // unset and does not start it.
        if (consent)
            MauiProgram.StartMatomo();
        // The task is not awaited, so the handler returns before the modal has finished closing.
        Navigation.PopModalAsync();
    }

    private void BtnClose_Clicked(object? sender, EventArgs e)
    {
        Navigation.PopModalAsync();
    }

    /// <summary>
    /// This runs every time the page appears. The first run builds _items with every switch off
    /// and adds their frames to MainStack; later runs keep them.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Without this return, each reappearance would add a second set of cards to MainStack and
        // replace the items that the existing switches are bound to.
        if (_items != null)
            return;

        _items = new List<PrivacyPolicyItem>()
        {
            new PrivacyPolicyItem()
            {
                Title = "Necessari",
                Description = "Questi strumenti di tracciamento sono strettamente necessari per garantire il funzionamento e la fornitura del servizio.",
                Checked = false
            },
            new PrivacyPolicyItem()
            {
                Title = "Esperienza",
                Description = "Questi strumenti di tracciamento migliorano la qualità della tua esperienza utente e consentono le interazioni con piattaforme, reti e contenuti esterni.",
                Checked = false
            },
            new PrivacyPolicyItem()
            {
                Title = "Marketing",
                Description = "Questi strumenti di tracciamento permettono di fornirti contenuti marketing o annunci personalizzati e di misurarne la performance.",
                Checked = false
            },
        };

        // This must come after _items is assigned, because it iterates that list.
        GeneratePrivacyPolicyFrames();
    }

    private void GeneratePrivacyPolicyFrames()
    {
        foreach (var item in _items)
        {
            var frame = new Frame
            {
                Padding = 15,
                BackgroundColor = Colors.White,
                BorderColor = Colors.LightGray,
                CornerRadius = 12,
                HasShadow = false,
                Margin = new Thickness(0, 5)
            };

            // The star column takes the remaining width for the title, and the auto column is
            // sized to fit the switch.
            var grid = new Grid
            {
                RowSpacing = 8,
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } },
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } }
            };

            var titleLabel = new Label
            {
                Text = item.Title,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);

            // The AutomationId is built from the title, such as "swMarketing", so the ids stay
            // distinct only while the titles differ.
            var switchControl = new Microsoft.Maui.Controls.Switch
            {
                IsToggled = item.Checked,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Scale = 0.8,
                AutomationId = "sw" + item.Title
            };
            // Two-way: the item's Checked follows the switch.
            switchControl.SetBinding(Microsoft.Maui.Controls.Switch.IsToggledProperty, new Binding(nameof(PrivacyPolicyItem.Checked), source: item));
            Grid.SetRow(switchControl, 0);
            Grid.SetColumn(switchControl, 1);

            var descriptionLabel = new Label
            {
                Text = item.Description,
                FontSize = 14,
                TextColor = Colors.Gray,
                LineBreakMode = LineBreakMode.WordWrap
            };
            Grid.SetRow(descriptionLabel, 1);
            // Spanning both columns lets the description wrap across the full card width,
            // including the space under the switch.
            Grid.SetColumnSpan(descriptionLabel, 2);

            grid.Children.Add(titleLabel);
            grid.Children.Add(switchControl);
            grid.Children.Add(descriptionLabel);

            frame.Content = grid;
            // Cards are appended after anything MainStack already holds, in the order of _items.
            MainStack.Children.Add(frame);
        }
    }
}
