/*
 * Builds the whole page in code: a fixed header row above a scrolling column with a news carousel,
 * user status, a two-by-two tile grid and today's menu. A hidden white panel spans both rows.
 * Controls needed after construction are kept in fields, and colors come from dynamic resources.
 */
using Microsoft.Maui.Controls.Shapes;

namespace com.albedex.velmevex.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class DashboardHomePage : ContentPage
{
	Image imgMenu, imgProfile;
	CarouselView carouselNews, carouselMenu;
	Label lblNewsEmpty, lblFullName, lblUserState, lblToday, lblBalanceDesc, lblBalanceTitle, lblBlockUpdateMessage;
	Ellipse circleUserState;
	/// <summary>
	/// frameCancel, frameDisabled and frameNews all sit in row 0, column 1. Children added later
	/// draw on top.
	/// </summary>
	Frame frameCalendar, frameCancel, frameDisabled, frameNews, frameBalance, frameMerchants;
	Grid squareCalendar, squareCancellation, squareNews, squareCredits, squareMerchants, panelBlockUpdate;
	StackLayout todayMenuSection;
	Button btnGoToUpdate;
	DashboardHomePage currentPage;

	private void InitializeComponent()
	{
		currentPage = this;
		Title = "VelmeVex School";
		Background = new SolidColorBrush(Color.FromRgb(43, 88, 106));

		var mainGrid = new Grid { RowSpacing = 0 };
		mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		mainGrid.RowDefinitions.Add(new RowDefinition());

		// Top bar
		var headerGrid = new Grid { HeightRequest = 70 };
		headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BarBGColor");
		if (DeviceInfo.Platform == DevicePlatform.iOS)
			headerGrid.Padding = new Thickness(30, 30, 30, 30);
		else if (DeviceInfo.Platform == DevicePlatform.Android)
			headerGrid.Padding = new Thickness(30, 0);
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition());
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

		imgMenu = new Image
		{
			Margin = new Thickness(0),
			HeightRequest = 40,
			Source = ImageSource.FromFile("icon_menu.png"),
			WidthRequest = 40
		};
		Grid.SetColumn(imgMenu, 0);
		headerGrid.Children.Add(imgMenu);

		var lblAppTitle = new Label
		{
			FontAttributes = FontAttributes.Bold,
			FontSize = 20,
			HeightRequest = 50,
			HorizontalTextAlignment = TextAlignment.Center,
			Text = "VelmeVex",
			TextColor = Colors.White,
			VerticalTextAlignment = TextAlignment.Center
		};
		Grid.SetColumn(lblAppTitle, 1);
		headerGrid.Children.Add(lblAppTitle);

		imgProfile = new Image
		{
			Margin = new Thickness(0),
			HeightRequest = 40,
			Source = ImageSource.FromFile("icon_user.png"),
			WidthRequest = 40
		};
		Grid.SetColumn(imgProfile, 2);
		headerGrid.Children.Add(imgProfile);

		mainGrid.Children.Add(headerGrid);

		// Scrollable content
		var scrollView = new ScrollView();
		Grid.SetRow(scrollView, 1);

		var contentStack = new StackLayout();
		contentStack.SetDynamicResource(VisualElement.BackgroundColorProperty, "BGGeneral");

		// News
		var newsContainer = new Grid();
		var newsBackgroundGrid = new Grid();
		newsBackgroundGrid.RowDefinitions.Add(new RowDefinition());
		newsBackgroundGrid.RowDefinitions.Add(new RowDefinition());
		var newsBackgroundTop = new Grid();
		newsBackgroundTop.SetDynamicResource(VisualElement.BackgroundColorProperty, "BarBGColor");
		newsBackgroundGrid.Children.Add(newsBackgroundTop);
		newsContainer.Children.Add(newsBackgroundGrid);

		var newsFrame = new Frame
		{
			Margin = new Thickness(30, 5, 30, 5),
			Padding = new Thickness(10, 15),
			BackgroundColor = Colors.White,
			BorderColor = Colors.White,
			CornerRadius = 12,
			HasShadow = false
		};
		var newsGrid = new Grid
		{
			HeightRequest = 60,
			RowDefinitions = new RowDefinitionCollection()
		};

		carouselNews = new CarouselView();
		var newsTemplate = new NewsItemTemplate();
		newsTemplate.root = this;
		carouselNews.ItemTemplate = new DataTemplate(newsTemplate.LoadDataTemplate);
		newsGrid.Children.Add(carouselNews);

		lblNewsEmpty = new Label
		{
			BackgroundColor = Colors.White,
			FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
			HorizontalTextAlignment = TextAlignment.Center,
			IsVisible = false,
			VerticalTextAlignment = TextAlignment.Center,
			Text = "Nessuna news"
		};
		newsGrid.Children.Add(lblNewsEmpty);

		newsFrame.Content = newsGrid;
		newsContainer.Children.Add(newsFrame);
		contentStack.Children.Add(newsContainer);

		// User
		lblFullName = new Label
		{
			Margin = new Thickness(30, 20, 30, 0),
			FontAttributes = FontAttributes.Bold,
			FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
			HorizontalTextAlignment = TextAlignment.Center,
			Text = "---"
		};
		lblFullName.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
		contentStack.Children.Add(lblFullName);

		var userStateStack = new StackLayout
		{
			Margin = new Thickness(30, 5, 30, 20),
			HorizontalOptions = LayoutOptions.Center,
			Orientation = StackOrientation.Horizontal
		};
		circleUserState = new Ellipse
		{
			Margin = new Thickness(5),
			HeightRequest = 12,
			VerticalOptions = LayoutOptions.Center,
			WidthRequest = 12
		};
		userStateStack.Children.Add(circleUserState);
		lblUserState = new Label
		{
			FontSize = 12,
			VerticalOptions = LayoutOptions.Center
		};
		userStateStack.Children.Add(lblUserState);
		contentStack.Children.Add(userStateStack);

		// Tiles
		var tilesGrid = new Grid { Margin = new Thickness(20, 0, 20, 0) };
		tilesGrid.RowDefinitions.Add(new RowDefinition());
		tilesGrid.RowDefinitions.Add(new RowDefinition());
		tilesGrid.ColumnDefinitions.Add(new ColumnDefinition());
		tilesGrid.ColumnDefinitions.Add(new ColumnDefinition());

		// Calendar
		frameCalendar = new Frame
		{
			Margin = new Thickness(10),
			CornerRadius = 12,
			HasShadow = false
		};
		Grid.SetRow(frameCalendar, 0);
		Grid.SetColumn(frameCalendar, 0);
		frameCalendar.SetDynamicResource(VisualElement.BackgroundColorProperty, "CalendarBGColor");
		frameCalendar.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "CalendarBorderColor");

		squareCalendar = new Grid();
		squareCalendar.RowDefinitions.Add(new RowDefinition());
		squareCalendar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

		var calendarIconGrid = new Grid
		{
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetRow(calendarIconGrid, 0);
		calendarIconGrid.Children.Add(new Image
		{
			BackgroundColor = Colors.Transparent,
			HeightRequest = 100,
			Source = ImageSource.FromFile("icon_calendar_no_border.png")
		});
		lblToday = new Label
		{
			FontSize = 28,
			HorizontalTextAlignment = TextAlignment.Center,
			Text = "04",
			TextColor = Colors.White,
			VerticalTextAlignment = TextAlignment.Center
		};
		calendarIconGrid.Children.Add(lblToday);
		squareCalendar.Children.Add(calendarIconGrid);

		var lblCalendar = CreateTileLabel("Calendario");
		squareCalendar.Children.Add(lblCalendar);

		frameCalendar.Content = squareCalendar;
		tilesGrid.Children.Add(frameCalendar);

		// Cancellation
		frameCancel = new Frame
		{
			Margin = new Thickness(10),
			CornerRadius = 12,
			HasShadow = false
		};
		Grid.SetRow(frameCancel, 0);
		Grid.SetColumn(frameCancel, 1);
		frameCancel.SetDynamicResource(VisualElement.BackgroundColorProperty, "CancellationBGColor");
		frameCancel.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "CancellationBorderColor");

		squareCancellation = new Grid();
		squareCancellation.RowDefinitions.Add(new RowDefinition());
		squareCancellation.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		squareCancellation.Children.Add(CreateTileIcon("cancellation2.png"));
		squareCancellation.Children.Add(CreateTileLabel("Disdici"));

		frameCancel.Content = squareCancellation;
		tilesGrid.Children.Add(frameCancel);

		frameDisabled = new Frame
		{
			Margin = new Thickness(10),
			BackgroundColor = Color.FromRgba(0, 0, 0, 80),
			CornerRadius = 12,
			IsVisible = false
		};
		Grid.SetColumn(frameDisabled, 1);
		tilesGrid.Children.Add(frameDisabled);

		// News tile
		frameNews = new Frame
		{
			Margin = new Thickness(10),
			CornerRadius = 12,
			HasShadow = false
		};
		Grid.SetRow(frameNews, 0);
		Grid.SetColumn(frameNews, 1);
		frameNews.SetDynamicResource(VisualElement.BackgroundColorProperty, "CancellationBGColor");
		frameNews.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "CancellationBorderColor");

		squareNews = new Grid();
		squareNews.RowDefinitions.Add(new RowDefinition());
		squareNews.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		squareNews.Children.Add(CreateTileIcon("news2.png"));
		squareNews.Children.Add(CreateTileLabel("News"));

		frameNews.Content = squareNews;
		tilesGrid.Children.Add(frameNews);

		// Balance
		frameBalance = new Frame
		{
			Margin = new Thickness(10),
			CornerRadius = 12,
			HasShadow = false
		};
		Grid.SetRow(frameBalance, 1);
		Grid.SetColumn(frameBalance, 0);
		frameBalance.SetDynamicResource(VisualElement.BackgroundColorProperty, "PaymentsBGColor");
		frameBalance.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "PaymentsBorderColor");

		squareCredits = new Grid();
		squareCredits.RowDefinitions.Add(new RowDefinition());
		squareCredits.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

		var balanceGrid = new Grid
		{
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetRow(balanceGrid, 0);
		lblBalanceDesc = new Label
		{
			FontAttributes = FontAttributes.Bold,
			FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
			HorizontalTextAlignment = TextAlignment.Center,
			TextColor = Colors.White,
			Text = "€0"
		};
		balanceGrid.Children.Add(lblBalanceDesc);
		squareCredits.Children.Add(balanceGrid);

		lblBalanceTitle = CreateTileLabel("Saldo");
		squareCredits.Children.Add(lblBalanceTitle);

		frameBalance.Content = squareCredits;
		tilesGrid.Children.Add(frameBalance);

		// Payments
		frameMerchants = new Frame
		{
			Margin = new Thickness(10),
			CornerRadius = 12,
			HasShadow = false
		};
		Grid.SetRow(frameMerchants, 1);
		Grid.SetColumn(frameMerchants, 1);
		frameMerchants.SetDynamicResource(VisualElement.BackgroundColorProperty, "MerchantsBGColor");
		frameMerchants.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "MerchantsBorderColor");

		squareMerchants = new Grid();
		squareMerchants.RowDefinitions.Add(new RowDefinition());
		squareMerchants.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		squareMerchants.Children.Add(CreateTileIcon("pagamenti2.png"));
		squareMerchants.Children.Add(CreateTileLabel("Pagamenti"));

		frameMerchants.Content = squareMerchants;
		tilesGrid.Children.Add(frameMerchants);

		contentStack.Children.Add(tilesGrid);

		// Today's menu
		todayMenuSection = new StackLayout();
		var menuFrame = new Frame
		{
			Margin = new Thickness(30, 5, 30, 5),
			Padding = new Thickness(5, 5),
			BackgroundColor = Colors.White,
			BorderColor = Colors.White,
			CornerRadius = 12,
			HasShadow = false
		};
		var menuStack = new StackLayout();
		var lblMenuTitle = new Label
		{
			FontAttributes = FontAttributes.Bold,
			HorizontalTextAlignment = TextAlignment.Center,
			Text = "Il menù di oggi"
		};
		lblMenuTitle.SetDynamicResource(Label.TextColorProperty, "BarBGColor");
		menuStack.Children.Add(lblMenuTitle);

		carouselMenu = new CarouselView
		{
			HeightRequest = 80,
			Loop = false
		};
		var menuTemplate = new MenuItemTemplate();
		menuTemplate.root = this;
		carouselMenu.ItemTemplate = new DataTemplate(menuTemplate.LoadDataTemplate);
		menuStack.Children.Add(carouselMenu);

		menuFrame.Content = menuStack;
		todayMenuSection.Children.Add(menuFrame);
		contentStack.Children.Add(todayMenuSection);

		scrollView.Content = contentStack;
		mainGrid.Children.Add(scrollView);

		// Update block panel
		panelBlockUpdate = new Grid
		{
			BackgroundColor = Colors.White,
			IsVisible = false
		};
		Grid.SetRowSpan(panelBlockUpdate, 2);

		var blockUpdateStack = new StackLayout
		{
			Margin = new Thickness(30, 0),
			VerticalOptions = LayoutOptions.Center
		};
		lblBlockUpdateMessage = new Label
		{
			FontAttributes = FontAttributes.Bold,
			FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
			HorizontalTextAlignment = TextAlignment.Center
		};
		blockUpdateStack.Children.Add(lblBlockUpdateMessage);
		btnGoToUpdate = new Button
		{
			Margin = new Thickness(30, 80, 30, 0),
			Text = "Vai all'applicazione"
		};
		blockUpdateStack.Children.Add(btnGoToUpdate);
		panelBlockUpdate.Children.Add(blockUpdateStack);
		mainGrid.Children.Add(panelBlockUpdate);

		Content = mainGrid;
	}

	private static Grid CreateTileIcon(string source)
	{
		var iconGrid = new Grid
		{
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetRow(iconGrid, 0);
		iconGrid.Children.Add(new Image
		{
			BackgroundColor = Colors.Transparent,
			HeightRequest = 100,
			Source = ImageSource.FromFile(source)
		});
		return iconGrid;
	}

	private static Label CreateTileLabel(string text)
	{
		var label = new Label
		{
			FontAttributes = FontAttributes.Bold,
			FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
			HorizontalTextAlignment = TextAlignment.Center,
			TextColor = Colors.White,
			VerticalOptions = LayoutOptions.End,
			Text = text
		};
		// Row 1 is the tile's Auto row, so the label keeps its own height and the icon fills the
		// rest.
		Grid.SetRow(label, 1);
		return label;
	}

}
