/*
 * Builds one list row as a ViewCell. The row shows a bold label bound to the item's Name and a
 * fixed-size arrow image, placed in a two-column grid inside a padded, strokeless border. Each
 * call creates a new set of views.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace com.albedex.velmevex.Views;

public partial class LoginPage : ContentPage
{
    private sealed partial class NameCellTemplate
    {
        internal object LoadDataTemplate()
        {
            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromRgb(32, 32, 32)
            };
            // The "Name" path is resolved at runtime against the cell's BindingContext, so a
            // misspelled path leaves the label empty instead of failing.
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var nameStack = new StackLayout();
            Grid.SetColumn(nameStack, 0);
            nameStack.Children.Add(nameLabel);

            var chevronImage = new Image
            {
                HeightRequest = 36,
                WidthRequest = 36,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Source = ImageSource.FromFile("freccia_dx_blue.png")
            };
            Grid.SetColumn(chevronImage, 1);

            var rowGrid = new Grid
            {
                Margin = new Thickness(10, 5, 10, 5),
                BackgroundColor = Colors.White
            };
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Column 1 is fixed at 50 and holds the 36-wide image, while column 0 gets the rest.
            // For example, a 400-wide cell minus 8 of padding and 20 of margin leaves 322 for the
            // name.
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            rowGrid.Children.Add(nameStack);
            rowGrid.Children.Add(chevronImage);

            var rowBorder = new Border
            {
                Padding = new Thickness(4),
                StrokeThickness = 0,
                Content = rowGrid
            };

            // A new ViewCell is returned on each call, so no views are shared between rows.
            return new ViewCell { View = rowBorder };
        }
    }
}
