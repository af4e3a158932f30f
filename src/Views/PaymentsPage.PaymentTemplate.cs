/*
 * Builds the visual for one invoice row of the payments list as a ViewCell holding a white,
 * shadowless Frame around a two-column Grid. The left column stacks three labels bound to Number,
 * IssueDate and Period, and the right column holds one label bound to Amount. All bindings use
 * relative paths, so they resolve against the BindingContext the cell receives for each list item.
 */
#pragma warning disable
namespace com.albedex.velmevex.Views;

using global::System;
using global::System.IO;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Collections.ObjectModel;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Drawing;
using global::System.Linq;
using global::System.Net;
using global::System.Net.Http;
using global::System.Net.Http.Headers;
using global::System.Reflection;
using global::System.Runtime.InteropServices;
using global::System.Runtime.Versioning;
using global::System.Numerics;
using global::System.Text;
using global::System.Xml;
using global::System.Xml.Serialization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

public partial class PaymentsPage : global::Microsoft.Maui.Controls.ContentPage {

    // Builds one invoice card of the payments list.
    private object LoadPaymentTemplate()
    {
        // Local factory shared by the three left-column labels, which differ only in font size,
        // bound path and format string.
        Label CreateDetailLabel(NamedSize size, string path, string format)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(size, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // The format wraps the bound value, so a Number of 12 displays as "Fattura n° 12".
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
            // A dynamic resource, so the text color follows the BarBGColor resource if it is
            // replaced at runtime.
            label.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
            return label;
        }

        var grid = new Grid { BackgroundColor = Colors.White };
        // The star column takes whatever width the Auto column for the amount leaves over.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var details = new StackLayout
        {
            Margin = new Thickness(0, 5, 0, 5),
            Spacing = 0
        };
        Grid.SetColumn(details, 0);
        details.Children.Add(CreateDetailLabel(NamedSize.Medium, "Number", "Fattura n° {0}"));
        details.Children.Add(CreateDetailLabel(NamedSize.Small, "IssueDate", "Del {0:N}"));
        details.Children.Add(CreateDetailLabel(NamedSize.Small, "Period", "Periodo {0:N}"));
        grid.Children.Add(details);

        var amountLabel = new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HorizontalTextAlignment = TextAlignment.End
        };
        amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: "€ {0:N}"));
        // A fixed gray, unlike the resource-driven color of the detail labels.
        amountLabel.TextColor = Microsoft.Maui.Graphics.Color.FromRgb(80, 80, 80);

        var amountPanel = new StackLayout();
        Grid.SetColumn(amountPanel, 1);
        amountPanel.Children.Add(amountLabel);
        grid.Children.Add(amountPanel);

        // Thickness(30, 5) gives 30 units of margin left and right and 5 above and below.
        var frame = new Frame
        {
            Margin = new Thickness(30, 5),
            BackgroundColor = Colors.White,
            HasShadow = false,
            Content = grid
        };

        return new ViewCell { View = frame };
    }
}
