/*
 * Builds the login page's element tree in code: a start panel over a background image, and an
 * initially hidden panel holding a header, municipality search, credential login and provider
 * picker.
 */
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace com.albedex.velmevex.Views;

public partial class LoginPage : ContentPage
{
    StackLayout panelAccedi, panelRemove, panelCredenziali, stackMainNuovaIscrizione;
    Image logoImage, imgBack, videos;
    Label lblDemo, lblResetPassword, lblremoveAll, lblNoCities, lblNomeComune, lblResetPassword2, btnCancel, btnDichAcc;
    Button btnAccedi, btnSearch, btnSpid, btnCIE, btnNuovaIscrizione, btnIscrivitiConSpid, btnIscrivitiConMyID, btnIscrivitiConCIE, btnCancelSpid;
    Grid panelCommon, panelComune, panelLogin;
    Entry eCity, eUsername, ePassword;
    ListView lstCities, lstMySpidInfo;
    Frame panelSpids;

    /// <summary>
    /// Reuses any existing name scope and sets StyleId to the registered name when unset.
    /// </summary>
    private void InitializeComponent()
    {
        INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);

        void RegisterName(string name, Element element)
        {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null)
                element.StyleId = name;
        }

        var buttonColor = Color.FromArgb("#84BED6");
        var footerTextColor = Color.FromArgb("#838383");
        double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
        double mediumFontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

        Title = "VelmeVex";
        BackgroundColor = Color.FromArgb("#2B586A");

        var rootGrid = new Grid();

        var backgroundImage = new Image
        {
            Aspect = Aspect.AspectFill,
            Source = ImageSource.FromFile("login_bg")
        };
        rootGrid.Children.Add(backgroundImage);

        // Start panel
        panelAccedi = new StackLayout
        {
            Padding = new Thickness(30, 0),
            VerticalOptions = LayoutOptions.Center
        };
        RegisterName("panelAccedi", panelAccedi);

        logoImage = new Image { Source = ImageSource.FromFile("logo_velmevex") };
        RegisterName("logoImage", logoImage);
        var logoTapGestureRecognizer = new TapGestureRecognizer();
        logoTapGestureRecognizer.Tapped += logoImage_tapGestureRecognizer_Tapped;
        logoImage.GestureRecognizers.Add(logoTapGestureRecognizer);
        panelAccedi.Children.Add(logoImage);

        lblDemo = new Label
        {
            Margin = new Thickness(0, 10, 0, 0),
            FontAttributes = FontAttributes.Bold,
            FontSize = 16,
            HorizontalTextAlignment = TextAlignment.Center,
            IsVisible = false,
            Text = "VERSIONE DEMO",
            TextColor = Colors.White
        };
        RegisterName("lblDemo", lblDemo);
        panelAccedi.Children.Add(lblDemo);

        btnAccedi = new Button
        {
            Margin = new Thickness(0, 150, 0, 20),
            BackgroundColor = buttonColor,
            CornerRadius = 10,
            Text = "Accedi",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        RegisterName("btnAccedi", btnAccedi);
        btnAccedi.Clicked += btnAccedi_Clicked;
        panelAccedi.Children.Add(btnAccedi);

        lblResetPassword = new Label
        {
            Margin = new Thickness(0, 20, 0, 0),
            FontSize = smallFontSize,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Colors.LightGray,
            Text = "Password dimenticata?"
        };
        RegisterName("lblResetPassword", lblResetPassword);
        panelAccedi.Children.Add(lblResetPassword);

        rootGrid.Children.Add(panelAccedi);

        panelRemove = new StackLayout
        {
            Margin = new Thickness(30, 15),
            Padding = new Thickness(30, 0),
            VerticalOptions = LayoutOptions.End
        };
        RegisterName("panelRemove", panelRemove);

        lblremoveAll = new Label
        {
            FontSize = smallFontSize,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Colors.LightGray,
            VerticalOptions = LayoutOptions.End,
            Text = "Rimuovi dati locali"
        };
        RegisterName("lblremoveAll", lblremoveAll);
        panelRemove.Children.Add(lblremoveAll);

        rootGrid.Children.Add(panelRemove);

        // Common panel with header, municipality search and login
        panelCommon = new Grid
        {
            IsVisible = false,
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition()
            }
        };
        RegisterName("panelCommon", panelCommon);

        var headerGrid = new Grid
        {
            HeightRequest = 85,
            Padding = DeviceInfo.Platform == DevicePlatform.iOS
                ? new Thickness(30, 30, 30, 30)
                : DeviceInfo.Platform == DevicePlatform.Android ? new Thickness(30, 0) : new Thickness(0),
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(40)),
                new ColumnDefinition(),
                new ColumnDefinition(new GridLength(40))
            }
        };
        Grid.SetRow(headerGrid, 0);
        headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BarBGColor");

        imgBack = new Image
        {
            Margin = new Thickness(0),
            HeightRequest = 40,
            Source = ImageSource.FromFile("freccia_sx.png"),
            WidthRequest = 40
        };
        RegisterName("imgBack", imgBack);
        Grid.SetColumn(imgBack, 0);
        headerGrid.Children.Add(imgBack);

        var titleLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = 20,
            HeightRequest = 50,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "VelmeVex",
            TextColor = Colors.White,
            VerticalTextAlignment = TextAlignment.Center
        };
        Grid.SetColumn(titleLabel, 1);
        headerGrid.Children.Add(titleLabel);

        videos = new Image
        {
            HeightRequest = 15,
            IsVisible = false,
            Source = ImageSource.FromFile("icon_play_white.png"),
            WidthRequest = 15
        };
        RegisterName("videos", videos);
        Grid.SetColumn(videos, 2);
        headerGrid.Children.Add(videos);

        panelCommon.Children.Add(headerGrid);

        // Municipality search
        panelComune = new Grid
        {
            IsVisible = false,
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(),
                new RowDefinition(GridLength.Auto)
            }
        };
        RegisterName("panelComune", panelComune);
        Grid.SetRow(panelComune, 1);
        panelComune.SetDynamicResource(VisualElement.BackgroundColorProperty, "BGGeneral");

        var searchHeader = new StackLayout
        {
            Margin = new Thickness(0),
            Padding = new Thickness(30, 0, 30, 30)
        };
        searchHeader.SetDynamicResource(VisualElement.BackgroundColorProperty, "BarBGColor");

        searchHeader.Children.Add(new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = mediumFontSize,
            TextColor = Colors.White,
            Text = "Ricerca comune"
        });

        searchHeader.Children.Add(new Label
        {
            FontSize = smallFontSize,
            TextColor = Colors.White,
            Text = "Cerca e seleziona il comune a cui ti vuoi collegare"
        });

        var searchFrame = new Frame
        {
            Margin = new Thickness(0, 10, 0, 0),
            CornerRadius = 8,
            HasShadow = false
        };

        var searchGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        eCity = new Entry { Placeholder = "Nome del comune" };
        RegisterName("eCity", eCity);
        searchGrid.Children.Add(eCity);

        btnSearch = new Button
        {
            BackgroundColor = buttonColor,
            IsEnabled = true,
            Text = "Cerca",
            TextColor = Colors.White
        };
        RegisterName("btnSearch", btnSearch);
        Grid.SetColumn(btnSearch, 1);
        searchGrid.Children.Add(btnSearch);

        searchFrame.Content = searchGrid;
        searchHeader.Children.Add(searchFrame);
        panelComune.Children.Add(searchHeader);

        var searchBackground = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(1, GridUnitType.Star)),
                new RowDefinition(new GridLength(3, GridUnitType.Star))
            }
        };
        Grid.SetRow(searchBackground, 1);
        var searchBackgroundTop = new Grid();
        searchBackgroundTop.SetDynamicResource(VisualElement.BackgroundColorProperty, "BarBGColor");
        searchBackground.Children.Add(searchBackgroundTop);
        panelComune.Children.Add(searchBackground);

        var citiesFrame = new Frame
        {
            Margin = new Thickness(30, 30),
            CornerRadius = 8,
            HasShadow = false,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        Grid.SetRow(citiesFrame, 1);

        var citiesGrid = new Grid();

        lstCities = new ListView
        {
            HasUnevenRows = true,
            ItemTemplate = new DataTemplate(() =>
            {
                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, "Name");
                var codeLabel = new Label();
                codeLabel.SetBinding(Label.TextProperty, "Code");
                return new ViewCell
                {
                    View = new Frame
                    {
                        Content = new StackLayout { Children = { nameLabel, codeLabel } }
                    }
                };
            })
        };
        RegisterName("lstCities", lstCities);
        citiesGrid.Children.Add(lstCities);

        lblNoCities = new Label
        {
            FontSize = mediumFontSize,
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Center,
            IsVisible = true,
            Text = "Esegui la ricerca del comune a cui ti vuoi collegare.",
            TextColor = Colors.DimGray,
            VerticalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.Center
        };
        RegisterName("lblNoCities", lblNoCities);
        citiesGrid.Children.Add(lblNoCities);

        citiesFrame.Content = citiesGrid;
        panelComune.Children.Add(citiesFrame);

        var cancelSelectGrid = new Grid();
        Grid.SetRow(cancelSelectGrid, 2);

        var btnCancelSelect = new Button
        {
            Margin = new Thickness(30, 5),
            Text = "Annulla",
            TextColor = Colors.DimGray
        };
        btnCancelSelect.SetDynamicResource(VisualElement.BackgroundColorProperty, "BGGeneral");
        btnCancelSelect.Clicked += btnCancelSelect_Clicked;
        cancelSelectGrid.Children.Add(btnCancelSelect);

        panelComune.Children.Add(cancelSelectGrid);
        panelCommon.Children.Add(panelComune);

        // Login
        panelLogin = new Grid
        {
            IsVisible = false,
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(),
                new RowDefinition(GridLength.Auto)
            }
        };
        RegisterName("panelLogin", panelLogin);
        Grid.SetRow(panelLogin, 1);
        panelLogin.SetDynamicResource(VisualElement.BackgroundColorProperty, "BGGeneral");

        var loginHeader = new StackLayout { Padding = new Thickness(30, 0, 30, 30) };
        Grid.SetRow(loginHeader, 0);
        loginHeader.SetDynamicResource(VisualElement.BackgroundColorProperty, "BarBGColor");

        lblNomeComune = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = mediumFontSize,
            TextColor = Colors.White,
            Text = "COMUNE DI MILANO"
        };
        RegisterName("lblNomeComune", lblNomeComune);
        loginHeader.Children.Add(lblNomeComune);

        loginHeader.Children.Add(new Label
        {
            FontSize = smallFontSize,
            TextColor = Colors.White,
            Text = "Inserisci le credenziali per l'accesso al comune"
        });

        panelLogin.Children.Add(loginHeader);

        var loginBackground = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(1, GridUnitType.Star)),
                new RowDefinition(new GridLength(3, GridUnitType.Star))
            }
        };
        Grid.SetRow(loginBackground, 1);
        var loginBackgroundTop = new Grid();
        loginBackgroundTop.SetDynamicResource(VisualElement.BackgroundColorProperty, "BarBGColor");
        loginBackground.Children.Add(loginBackgroundTop);
        panelLogin.Children.Add(loginBackground);

        var loginFrame = new Frame
        {
            Margin = new Thickness(30, 0),
            CornerRadius = 8,
            HasShadow = false,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(loginFrame, 1);

        panelCredenziali = new StackLayout { Padding = new Thickness(10, 0, 10, 0) };
        RegisterName("panelCredenziali", panelCredenziali);

        var credentialsLabel = new Label
        {
            FontSize = smallFontSize,
            Text = "Accesso con credenziali"
        };
        credentialsLabel.SetBinding(VisualElement.IsVisibleProperty, "CredenzialiAbilitate");
        credentialsLabel.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
        panelCredenziali.Children.Add(credentialsLabel);

        eUsername = new Entry
        {
            Margin = new Thickness(0, 10),
            Keyboard = Keyboard.Text,
            Placeholder = "Codice Utente"
        };
        RegisterName("eUsername", eUsername);
        eUsername.SetBinding(VisualElement.IsVisibleProperty, "CredenzialiAbilitate");
        panelCredenziali.Children.Add(eUsername);

        ePassword = new Entry
        {
            Margin = new Thickness(0, 0, 0, 10),
            IsPassword = true,
            Keyboard = Keyboard.Default,
            Placeholder = "Password"
        };
        RegisterName("ePassword", ePassword);
        ePassword.SetBinding(VisualElement.IsVisibleProperty, "CredenzialiAbilitate");
        panelCredenziali.Children.Add(ePassword);

        var loginButton = new Button
        {
            Margin = new Thickness(2),
            CornerRadius = 10,
            Text = "Login",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        loginButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "BarBGColor");
        loginButton.Clicked += btnLogin_Clicked;
        loginButton.SetBinding(VisualElement.IsVisibleProperty, "CredenzialiAbilitate");
        panelCredenziali.Children.Add(loginButton);

        var orLabel = new Label
        {
            Margin = new Thickness(0, 30, 0, 0),
            FontSize = smallFontSize,
            IsVisible = false,
            Text = "oppure"
        };
        orLabel.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
        panelCredenziali.Children.Add(orLabel);

        var spidLabel = new Label
        {
            Margin = new Thickness(0, 30, 0, 0),
            FontSize = smallFontSize,
            IsVisible = false,
            Text = "Accesso tramite SPID"
        };
        spidLabel.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
        panelCredenziali.Children.Add(spidLabel);

        btnSpid = new Button
        {
            Margin = new Thickness(2),
            BackgroundColor = buttonColor,
            CornerRadius = 10,
            IsVisible = false,
            Text = "Accedi con SPID",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        RegisterName("btnSpid", btnSpid);
        btnSpid.SetBinding(Button.ImageSourceProperty, "imgButtonSpid");
        panelCredenziali.Children.Add(btnSpid);

        btnCIE = new Button
        {
            Margin = new Thickness(2),
            BackgroundColor = buttonColor,
            CornerRadius = 10,
            IsVisible = false,
            Text = "Accedi con CIE",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        RegisterName("btnCIE", btnCIE);
        btnCIE.SetBinding(Button.ImageSourceProperty, "imgButtonSpid");
        panelCredenziali.Children.Add(btnCIE);

        lblResetPassword2 = new Label
        {
            Margin = new Thickness(0, 20, 0, 10),
            FontSize = smallFontSize,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Colors.LightGray,
            Text = "Password dimenticata?"
        };
        RegisterName("lblResetPassword2", lblResetPassword2);
        lblResetPassword2.SetBinding(VisualElement.IsVisibleProperty, "CredenzialiAbilitate");
        panelCredenziali.Children.Add(lblResetPassword2);

        panelCredenziali.Children.Add(new BoxView
        {
            BackgroundColor = Colors.LightGray,
            HeightRequest = 1,
            IsVisible = true
        });

        var registrationScrollView = new ScrollView();

        stackMainNuovaIscrizione = new StackLayout
        {
            Margin = new Thickness(0, 10, 0, 10),
            IsVisible = false
        };
        RegisterName("stackMainNuovaIscrizione", stackMainNuovaIscrizione);

        btnNuovaIscrizione = new Button
        {
            Margin = new Thickness(2),
            BackgroundColor = buttonColor,
            CornerRadius = 10,
            IsVisible = false,
            Text = "Nuova Iscrizione",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        RegisterName("btnNuovaIscrizione", btnNuovaIscrizione);
        btnNuovaIscrizione.SetBinding(Button.ImageSourceProperty, "imgButtonSpid");
        stackMainNuovaIscrizione.Children.Add(btnNuovaIscrizione);

        btnIscrivitiConSpid = new Button
        {
            Margin = new Thickness(2),
            BackgroundColor = buttonColor,
            CornerRadius = 10,
            IsVisible = false,
            Text = "Iscriviti con SPID",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        RegisterName("btnIscrivitiConSpid", btnIscrivitiConSpid);
        btnIscrivitiConSpid.SetBinding(Button.ImageSourceProperty, "imgButtonSpid");
        stackMainNuovaIscrizione.Children.Add(btnIscrivitiConSpid);

        btnIscrivitiConMyID = new Button
        {
            Margin = new Thickness(2),
            BackgroundColor = buttonColor,
            CornerRadius = 10,
            IsVisible = false,
            Text = "Iscriviti con MyID",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        RegisterName("btnIscrivitiConMyID", btnIscrivitiConMyID);
        btnIscrivitiConMyID.SetBinding(Button.ImageSourceProperty, "imgButtonSpid");
        stackMainNuovaIscrizione.Children.Add(btnIscrivitiConMyID);

        btnIscrivitiConCIE = new Button
        {
            Margin = new Thickness(2),
            BackgroundColor = buttonColor,
            CornerRadius = 10,
            IsVisible = false,
            Text = "Iscriviti con CIE",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        RegisterName("btnIscrivitiConCIE", btnIscrivitiConCIE);
        btnIscrivitiConCIE.SetBinding(Button.ImageSourceProperty, "imgButtonSpid");
        stackMainNuovaIscrizione.Children.Add(btnIscrivitiConCIE);

        registrationScrollView.Content = stackMainNuovaIscrizione;
        panelCredenziali.Children.Add(registrationScrollView);

        loginFrame.Content = panelCredenziali;
        panelLogin.Children.Add(loginFrame);

        // Identity provider selection
        panelSpids = new Frame
        {
            Margin = new Thickness(30, 0),
            CornerRadius = 8,
            HasShadow = false,
            HeightRequest = 500,
            IsVisible = false,
            VerticalOptions = LayoutOptions.Start
        };
        RegisterName("panelSpids", panelSpids);
        Grid.SetRow(panelSpids, 1);

        var spidsStack = new StackLayout();

        spidsStack.Children.Add(new Label { Text = "Seleziona con quale spid accedere" });

        lstMySpidInfo = new ListView
        {
            HasUnevenRows = true,
            SeparatorVisibility = SeparatorVisibility.None,
            ItemTemplate = new DataTemplate(() =>
            {
                var imgSpidProvider = new Image();
                imgSpidProvider.SetBinding(Image.SourceProperty, new Binding("Name",
                    converter: new FuncConverter<string, ImageSource?>(id =>
                        id == "SPID" ? ImageSource.FromFile("spid_logo_white.png")
                        : id == "SPIDnotice" ? ImageSource.FromFile("MyID.png")
                        : id == "CIE" ? ImageSource.FromFile("CIE.png")
                        : null)));

                var buttonSpidProvider = new Button();
                buttonSpidProvider.SetBinding(Button.TextProperty, "Name");
                buttonSpidProvider.SetBinding(Button.CommandParameterProperty, ".");
                buttonSpidProvider.Clicked += (s, e) => lstMySpidInfo.SelectedItem = ((Button)s).CommandParameter;

                return new ViewCell
                {
                    View = new Frame
                    {
                        Content = new StackLayout { Children = { imgSpidProvider, buttonSpidProvider } }
                    }
                };
            })
        };
        RegisterName("lstMySpidInfo", lstMySpidInfo);
        spidsStack.Children.Add(lstMySpidInfo);

        btnCancelSpid = new Button
        {
            Margin = new Thickness(30, 10, 30, 0),
            Text = "Chiudi",
            TextColor = Colors.DimGray,
            VerticalOptions = LayoutOptions.End
        };
        RegisterName("btnCancelSpid", btnCancelSpid);
        btnCancelSpid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BGGeneral");
        spidsStack.Children.Add(btnCancelSpid);

        panelSpids.Content = spidsStack;
        panelLogin.Children.Add(panelSpids);

        // Footer
        var footerGrid = new Grid();
        Grid.SetRow(footerGrid, 2);

        var footerStack = new StackLayout
        {
            Margin = new Thickness(0, 0, 0, 10),
            HorizontalOptions = LayoutOptions.Center
        };

        btnCancel = new Label
        {
            Margin = new Thickness(0, 0, 0, 5),
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "Annulla",
            TextColor = footerTextColor,
            TextTransform = TextTransform.Uppercase
        };
        RegisterName("btnCancel", btnCancel);
        btnCancel.SetDynamicResource(VisualElement.BackgroundColorProperty, "BGGeneral");
        footerStack.Children.Add(btnCancel);

        btnDichAcc = new Label
        {
            Margin = new Thickness(0, 0, 0, 20),
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "Dichiarazione di Accessibilità",
            TextColor = footerTextColor
        };
        RegisterName("btnDichAcc", btnDichAcc);
        footerStack.Children.Add(btnDichAcc);

        footerGrid.Children.Add(footerStack);
        panelLogin.Children.Add(footerGrid);

        panelCommon.Children.Add(panelLogin);
        rootGrid.Children.Add(panelCommon);

        Content = rootGrid;
    }
}
