/*
 * Builds, in code, the view for one news item in a carousel: a two-column grid with a fixed news
 * icon in the auto-width first column and the item's title and date stacked in the star-width
 * second column. The labels bind to the item's Title and PublishingDateSTR2 properties, and a tap
 * on the text runs the owning page's command. root must be set before LoadDataTemplate runs,
 * because the command binding takes it as its source.
 */
using com.albedex.velmevex.ViewCells;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Net.Http;
using System.Windows.Input;
using Microsoft.Maui.Platform;
namespace com.albedex.velmevex.Views;

public partial class DashboardHomePage : ContentPage
{
    /// <summary>
    /// The news carousel item template; root is the page whose CarouselNewsItemTapped command the
    /// item tap runs.
    /// </summary>
    class NewsItemTemplate
    {
        /// <summary>
        /// The command binding reads this field when LoadDataTemplate is called, so changing it
        /// later does not affect views already built.
        /// </summary>
        public DashboardHomePage root;

        /// <summary>
        /// Each call builds a new set of views, so every item gets its own grid, labels and
        /// gesture.
        /// </summary>
        public object LoadDataTemplate()
        {
            var mainLayout = new Grid();

            //  Definire le colonne
            mainLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            mainLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var icon = new Microsoft.Maui.Controls.Image
            {
                Source = ImageSource.FromFile("news.png"),
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 32
            };

            mainLayout.Children.Add(icon);

            // The gesture is attached only to the text stack, so a tap on the icon in column 0
            // does not run the command.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(CarouselNewsItemTapped), source: root));
            // "." passes the whole item, which the command expects to be a
            // NewsItem.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            // The color is a dynamic resource, so changing "BGColor" at runtime also recolors
            // titles already on screen.
            titleLabel.SetDynamicResource(Label.TextColorProperty, "BGColor");

            var dateLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DimGray
            };
            dateLabel.SetBinding(Label.TextProperty, "PublishingDateSTR2");

            var innerLayout = new StackLayout
            {
                Spacing = 0,
                GestureRecognizers =
                {
                    tapGesture
                },
                Children =
                {
                    titleLabel,
                    dateLabel
                }
            };
            // Without this the stack would default to column 0 and overlap the icon.
            Grid.SetColumn(innerLayout, 1);


            mainLayout.Children.Add(innerLayout);

            return mainLayout;
        }
    }
}
