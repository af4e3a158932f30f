/*
 * Builds in code the visual for one row of a list of payments: a ViewCell wrapping a white,
 * rounded, shadowless Frame that holds a three-column Grid. The Grid has an icon, a stack of three
 * detail labels and an amount label. Each label binds to Store, Date, Service or Amount on the
 * row's binding context. Text color comes from the dynamic resource "BarBGColor", so changing that
 * resource recolors rows already on screen. Every element is created first, then configured and
 * attached inward-out, and the finished cell is returned typed as object.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
namespace com.albedex.velmevex.Views;

public partial class PaymentsPage : ContentPage
{
    private sealed partial class RechargeTemplate
    {
        /// <summary>
        /// Each call creates its own element tree and shares nothing with earlier calls, so every
        /// row gets an independent cell.
        /// </summary>
        internal object LoadDataTemplate()
        {
            ColumnDefinition iconColumn = new ColumnDefinition();
            ColumnDefinition detailsColumn = new ColumnDefinition();
            ColumnDefinition amountColumn = new ColumnDefinition();
            Image image = new Image();
            Label storeLabel = new Label();
            Label dateLabel = new Label();
            Label serviceLabel = new Label();
            StackLayout detailsStack = new StackLayout();
            Label amountLabel = new Label();
            StackLayout amountStack = new StackLayout();
            Grid grid = new Grid();
            Frame frame = new Frame();
            ViewCell result = new ViewCell();
            // Thickness(30, 5) gives 30 units left and right and 5 top and bottom, separating rows
            // vertically.
            frame.SetValue(View.MarginProperty, new Thickness(30, 5));
            frame.SetValue(VisualElement.BackgroundColorProperty, Colors.White);
            frame.SetValue(Microsoft.Maui.Controls.Frame.CornerRadiusProperty, 8f);
            frame.SetValue(Microsoft.Maui.Controls.Frame.HasShadowProperty, false);
            // The icon column is fixed at 50 and the amount column is sized to its text. The
            // details column takes what remains, so long store names wrap or shrink there rather
            // than pushing the amount off the row.
            iconColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(50.0));
            grid.ColumnDefinitions.Add(iconColumn);
            detailsColumn.SetValue(ColumnDefinition.WidthProperty, GridLength.Star);
            grid.ColumnDefinitions.Add(detailsColumn);
            amountColumn.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
            grid.ColumnDefinitions.Add(amountColumn);
            image.SetValue(Grid.ColumnProperty, 0);
            // A 50 by 50 request matches the fixed width of column 0.
            image.SetValue(VisualElement.HeightRequestProperty, 50.0);
            image.SetValue(Image.SourceProperty, ImageSource.FromFile("pagamenti.png"));
            image.SetValue(VisualElement.WidthRequestProperty, 50.0);
            grid.Children.Add(image);
            detailsStack.SetValue(Grid.ColumnProperty, 1);
            storeLabel.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
            // Store and date use the Small named size and service uses Micro, making service the
            // least prominent line.
            storeLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Small, storeLabel));
            storeLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            storeLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
            storeLabel.SetBinding(Label.TextProperty, "Store");
            storeLabel.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
            detailsStack.Children.Add(storeLabel);
            dateLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Small, dateLabel));
            dateLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            dateLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
            dateLabel.SetBinding(Label.TextProperty, "Date");
            dateLabel.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
            detailsStack.Children.Add(dateLabel);
            serviceLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Micro, serviceLabel));
            serviceLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            serviceLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
            serviceLabel.SetBinding(Label.TextProperty, "Service");
            serviceLabel.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
            detailsStack.Children.Add(serviceLabel);
            grid.Children.Add(detailsStack);
            amountStack.SetValue(Grid.ColumnProperty, 2);
            // Only vertical margin and zero spacing are set, so the amount sits flush with the
            // column edge and slightly below the row's top.
            amountStack.SetValue(View.MarginProperty, new Thickness(0.0, 5.0, 0.0, 5.0));
            amountStack.SetValue(StackBase.SpacingProperty, 0.0);
            amountLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Medium, amountLabel));
            amountLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            amountLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.End);
            // The "N" format applies the current culture's grouping and two decimals. For example,
            // 1234.5 shows as "€ 1,234.50" under en-US.
            amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: "€ {0:N}"));
            amountLabel.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
            amountStack.Children.Add(amountLabel);
            grid.Children.Add(amountStack);
            // The grid is attached only after all its children are in place, and the frame becomes
            // the cell's single view.
            frame.SetValue(ContentView.ContentProperty, grid);
            result.View = frame;
            return result;
        }
    }
}
