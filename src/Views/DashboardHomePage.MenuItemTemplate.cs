/*
 * Builds the visual for one carousel row of today's menu: a four-column grid holding up to four
 * framed images, each bound to numbered properties of the row's binding context. The nested
 * MenuItemTemplate holds a reference to the page and forwards its LoadDataTemplate call to the
 * page's private builder. That builder constructs a fresh grid, with new images and tap
 * recognizers, on every call. A tap is routed to one of four commands on currentPage, chosen by
 * its slot, and the row item itself travels as the command parameter.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace com.albedex.velmevex.Views
{
    public partial class DashboardHomePage : ContentPage
    {
        /// <summary>
        /// The today's-menu carousel item template; root is the page that builds the rows.
        /// </summary>
        class MenuItemTemplate
        {
            /// <summary>
            /// Must be set before LoadDataTemplate is called, since the forwarding call
            /// dereferences it.
            /// </summary>
            public DashboardHomePage root;

            /// <summary>
            /// Returns the grid typed as object, the shape a DataTemplate load function takes.
            /// </summary>
            public object LoadDataTemplate() => root.LoadDataTemplate();
        }

        private object LoadDataTemplate()
        {
            #region AGGIUNTA TEMPLATE NELLA GRIGLIA A 4 COLONNE

                        // Four columns at 1* each split the row width equally, so column n (0 to
                        // 3) holds slot n of the row's images.
                        Grid grid = new Grid
                        {
                            BackgroundColor = Colors.Transparent,
                            ColumnDefinitions =
                            {
                                new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)},
                                new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)},
                                new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)},
                                new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)}
                            }
                        };

                        TapGestureRecognizer tap0 = new TapGestureRecognizer();
                        // The explicit source makes the command resolve on currentPage rather than
                        // on the row item that is the template's binding context, so slot 0 always
                        // fires CarouselMenuItemTapped0.
                        tap0.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(path: "CarouselMenuItemTapped0", source: currentPage));
                        // Path "." binds the parameter to the whole binding context, so the
                        // command receives the row item. Because each slot has its own command,
                        // the handler can tell which of the four images was tapped.
                        tap0.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                        Image image0 = new Image()
                        {
                            Aspect = Aspect.AspectFill,
                            GestureRecognizers = { tap0 }
                        };
                        // Binds to ImageURI0 on the row item; AspectFill crops the picture to fill
                        // the frame instead of letterboxing it.
                        image0.SetBinding(Image.SourceProperty, "ImageURI0");

                        Frame frame0 = new Frame()
                        {
                            Content = image0,
                            BorderColor = Colors.LightGray,
                            Padding = new Thickness(0),
                            CornerRadius = 6,
                            Margin = new Thickness(2,4,0,4),
                            HasShadow = false
                        };
                        // Hiding the frame through ImageURI0Visible lets a row show fewer than
                        // four images, for example a row that holds only two items.
                        frame0.SetBinding(VisualElement.IsVisibleProperty, "ImageURI0Visible");

                        // Places the frame in column 0, in the grid's default row 0.
                        grid.Add(frame0, 0);

                        TapGestureRecognizer tap1 = new TapGestureRecognizer();
                        // Repeats slot 0's pattern with the number 1 in the command and property
                        // names; slots 2 and 3 follow the same pattern.
                        tap1.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(path: "CarouselMenuItemTapped1", source: currentPage));
                        tap1.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                        Image image1 = new Image()
                        {
                            Aspect = Aspect.AspectFill,
                            GestureRecognizers = { tap1 }
                        };
                        image1.SetBinding(Image.SourceProperty, "ImageURI1");

                        Frame frame1 = new Frame()
                        {
                            Content = image1,
                            BorderColor = Colors.LightGray,
                            Padding = new Thickness(0),
                            CornerRadius = 6,
                            Margin = new Thickness(2,4,0,4),
                            HasShadow = false
                        };
                        frame1.SetBinding(VisualElement.IsVisibleProperty, "ImageURI1Visible");

                        grid.Add(frame1, 1);

                        TapGestureRecognizer tap2 = new TapGestureRecognizer();
                        tap2.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(path: "CarouselMenuItemTapped2", source: currentPage));
                        tap2.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                        Image image2 = new Image()
                        {
                            Aspect = Aspect.AspectFill,
                            GestureRecognizers = { tap2 }
                        };
                        image2.SetBinding(Image.SourceProperty, "ImageURI2");

                        Frame frame2 = new Frame()
                        {
                            Content = image2,
                            BorderColor = Colors.LightGray,
                            Padding = new Thickness(0),
                            CornerRadius = 6,
                            Margin = new Thickness(2,4,0,4),
                            HasShadow = false
                        };
                        frame2.SetBinding(VisualElement.IsVisibleProperty, "ImageURI2Visible");

                        grid.Add(frame2, 2);

                        TapGestureRecognizer tap3 = new TapGestureRecognizer();
                        tap3.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(path: "CarouselMenuItemTapped3", source: currentPage));
                        tap3.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                        Image image3 = new Image()
                        {
                            Aspect = Aspect.AspectFill,
                            GestureRecognizers = { tap3 }
                        };
                        image3.SetBinding(Image.SourceProperty, "ImageURI3");

                        // Unlike the other frames, this one adds a right margin of 2. The row
                        // therefore ends with the same 2-unit inset on the right that each frame
                        // gives on its left, and neighbouring frames are also 2 apart.
                        Frame frame3 = new Frame()
                        {
                            Content = image3,
                            BorderColor = Colors.LightGray,
                            Padding = new Thickness(0),
                            CornerRadius = 6,
                            Margin = new Thickness(2,4,2,4),
                            HasShadow = false
                        };
                        frame3.SetBinding(VisualElement.IsVisibleProperty, "ImageURI3Visible");

                        grid.Add(frame3, 3);

                        #endregion

            // The bindings in this grid resolve once the template's binding context is set to a
            // row item.
            return grid;
        }
    }
}
