using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
namespace com.albedex.velmevex.Views;

public partial class PaymentsPage : ContentPage
{
    private sealed partial class fw
    {
        /// <summary>
        /// Builds a fresh cell tree on every call so that no row shares views with another.
        /// </summary>
        internal object LoadDataTemplate()
        {
            ColumnDefinition local1 = new ColumnDefinition();
            ColumnDefinition local2 = new ColumnDefinition();
            ColumnDefinition local3 = new ColumnDefinition();
            Image image = new Image();
            Label label = new Label();
            Label label2 = new Label();
            Label label3 = new Label();
            StackLayout stackLayout = new StackLayout();
            Label label4 = new Label();
            StackLayout stackLayout2 = new StackLayout();
            Grid grid = new Grid();
            Frame frame = new Frame();
            ViewCell result = new ViewCell();
            frame.SetValue(View.MarginProperty, new Thickness(30, 5));
            frame.SetValue(VisualElement.BackgroundColorProperty, Colors.White);
            frame.SetValue(Microsoft.Maui.Controls.Frame.CornerRadiusProperty, 8f);
            frame.SetValue(Microsoft.Maui.Controls.Frame.HasShadowProperty, false);
            // The 50-unit column matches the 50x50 icon. Column 1 takes the leftover width and
            // column 2 sizes to the amount.
            local1.SetValue(ColumnDefinition.WidthProperty, new GridLength(50.0));
            grid.ColumnDefinitions.Add(local1);
            local2.SetValue(ColumnDefinition.WidthProperty, GridLength.Star);
            grid.ColumnDefinitions.Add(local2);
            local3.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
            grid.ColumnDefinitions.Add(local3);
            image.SetValue(Grid.ColumnProperty, 0);
            image.SetValue(VisualElement.HeightRequestProperty, 50.0);
            image.SetValue(Image.SourceProperty, ImageSource.FromFile("pagamenti.png"));
            image.SetValue(VisualElement.WidthRequestProperty, 50.0);
            grid.Children.Add(image);
            stackLayout.SetValue(Grid.ColumnProperty, 1);
            label.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
            label.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Small, label));
            label.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            label.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
            // Binding paths are resolved by name against each row's BindingContext at runtime. A
            // misspelt property leaves the label empty without an error.
            label.SetBinding(Label.TextProperty, "Store");
            // A dynamic resource keeps the text colour in step if "BarBGColor" is replaced at
            // runtime. If the key is absent, the default colour stays.
            label.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
            stackLayout.Children.Add(label);
            label2.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Small, label2));
            label2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            label2.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
            label2.SetBinding(Label.TextProperty, "Date");
            label2.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
            stackLayout.Children.Add(label2);
            label3.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Micro, label3));
            label3.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            label3.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
            label3.SetBinding(Label.TextProperty, "Service");
            label3.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
            stackLayout.Children.Add(label3);
            grid.Children.Add(stackLayout);
            stackLayout2.SetValue(Grid.ColumnProperty, 2);
            stackLayout2.SetValue(View.MarginProperty, new Thickness(0.0, 5.0, 0.0, 5.0));
            stackLayout2.SetValue(StackBase.SpacingProperty, 0.0);
            label4.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Medium, label4));
            label4.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            label4.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.End);
            // The N format uses the current culture with two decimals, so 1234.5 shows as "€
            // 1,234.50" under en-US and "€ 1.234,50" under it-IT.
            label4.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: "€ {0:N}"));
            label4.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
            stackLayout2.Children.Add(label4);
            grid.Children.Add(stackLayout2);
            frame.SetValue(ContentView.ContentProperty, grid);
            // The list template must return a Cell, so the frame is wrapped in a ViewCell.
            result.View = frame;
            return result;
        }
    }
}
