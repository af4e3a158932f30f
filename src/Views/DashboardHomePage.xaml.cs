/*
 * Code-behind for the home dashboard: it turns taps on tiles, header images and carousels into
 * page navigation, recording an analytics event for most of them. Each time the page appears it
 * subscribes to the static user-config change event and requests the user configuration. That
 * request uses either stored credentials or a bearer token. A successful reply chains into a
 * profile request whose result is stored and passed to UpdateUI, while a failed one logs the user
 * out. Dish commands pass their selection to DishDetailsPage through static fields before pushing
 * it, and a 4-second timer rotates the news carousel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Microsoft.Maui.Controls;
using System.Windows.Input;
using com.albedex.velmevex.mobile;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using System.Timers;
using Microsoft.Maui.ApplicationModel;
using CodeArt.MatomoTracking;

namespace com.albedex.velmevex.Views
{
	public partial class DashboardHomePage : ContentPage
	{
		DateTime? currentDate;
		public static string pCityCode;
		/// <summary>
		/// Its interval is set to 4000 ms in the constructor, and its Elapsed handler moves the
		/// news carousel; OnDisappearing stops it.
		/// </summary>
		System.Timers.Timer pTimer;
		/// <summary>
		/// Replaced on each successful profile response, just before UpdateUI runs.
		/// </summary>
		UserProfileItem pUserProfile;
		/// <summary>
		/// The command parameter is the tapped carousel item, expected to be a NewsItem.
		/// </summary>
		public ICommand CarouselNewsItemTapped { get; set; }
		/// <summary>
		/// Each of the four menu commands serves one slot (Dish0 to Dish3) of a DishItemGroup, so
		/// one carousel page can show up to four dishes.
		/// </summary>
		public ICommand CarouselMenuItemTapped0 { get; set; }
		public ICommand CarouselMenuItemTapped1 { get; set; }
		public ICommand CarouselMenuItemTapped2 { get; set; }
		public ICommand CarouselMenuItemTapped3 { get; set; }

		TapGestureRecognizer squareCancellation_tap = new TapGestureRecognizer();
		TapGestureRecognizer squareNews_tap = new TapGestureRecognizer();
		TapGestureRecognizer squareMerchants_tap = new TapGestureRecognizer();
		TapGestureRecognizer squareCalendar_tap = new TapGestureRecognizer();
		TapGestureRecognizer squareCredits_tap = new TapGestureRecognizer();
		TapGestureRecognizer imgMenu_tap = new TapGestureRecognizer();
		TapGestureRecognizer imgProfile_tap = new TapGestureRecognizer();
		public static bool spid;
		bool isFirstTime = true;
		/// <summary>
		/// True only between OnAppearing and OnDisappearing; APPWorkSpace_OnUserConfigChanged does
		/// nothing while it is false.
		/// </summary>
		bool pActive;
		/// <summary>
		/// Handed to DishDetailsPage as AvailableDishes together with the chosen dish.
		/// </summary>
		private List<DishItem> dishes;

		public DashboardHomePage()
		{
			
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();
			
			// Must follow InitializeComponent, because AttachEvents uses the named XAML elements
			// that InitializeComponent creates.
			AttachEvents();
			// The constructor only creates the timer and subscribes to it; it does not start it.
			pTimer = new System.Timers.Timer(4000d);
			pTimer.Elapsed += PTimer_Elapsed;

			// A null parameter is ignored. SelectedNews is a static field set before the page is
			// built, so NewsDetailPage reads it from there.
			CarouselNewsItemTapped = new Command((selectedItem) =>
			{
				if (selectedItem != null)
				{
					NewsDetailPage.SelectedNews = (NewsItem)selectedItem;
					Navigation.PushAsync(new NewsDetailPage());
				}
			});

			// An empty slot returns without navigating. The static date, list and dish are all set
			// before DishDetailsPage is constructed, and the date is always today.
			CarouselMenuItemTapped0 = new Command((selectedItem) =>
			{
				if (selectedItem != null)
				{
					DishItemGroup a_dish_item_group = (DishItemGroup)selectedItem;

					if (a_dish_item_group.Dish0 == null)
						return;

					DishItem a_dish = a_dish_item_group.Dish0;

					DishDetailsPage.SelectedDishDate = DateTime.Today;
					DishDetailsPage.AvailableDishes = dishes;
					DishDetailsPage.SelectedDish = a_dish;

					HonestlyticsManager.RegisterEvent("DashboardHomePage", "CarouselMenuItemTapped0", UserEventType.user_action);
					Navigation.PushAsync(new DishDetailsPage());
				}
			});

			CarouselMenuItemTapped1 = new Command((selectedItem) =>
			{
				if (selectedItem != null)
				{
					DishItemGroup a_dish_item_group = (DishItemGroup)selectedItem;

					if (a_dish_item_group.Dish1 == null)
						return;

					DishDetailsPage.AvailableDishes = dishes;
					DishItem a_dish = a_dish_item_group.Dish1;

					DishDetailsPage.SelectedDishDate = DateTime.Today;
					DishDetailsPage.AvailableDishes = dishes;
					DishDetailsPage.SelectedDish = a_dish;

					HonestlyticsManager.RegisterEvent("DashboardHomePage", "CarouselMenuItemTapped1", UserEventType.user_action);
					Navigation.PushAsync(new DishDetailsPage());
				}
			});

			CarouselMenuItemTapped2 = new Command((selectedItem) =>
			{
				if (selectedItem != null)
				{
					DishItemGroup a_dish_item_group = (DishItemGroup)selectedItem;

					if (a_dish_item_group.Dish2 == null)
						return;

					DishDetailsPage.AvailableDishes = dishes;
					DishItem a_dish = a_dish_item_group.Dish2;

					DishDetailsPage.SelectedDishDate = DateTime.Today;
					DishDetailsPage.AvailableDishes = dishes;
					DishDetailsPage.SelectedDish = a_dish;

					HonestlyticsManager.RegisterEvent("DashboardHomePage", "CarouselMenuItemTapped2", UserEventType.user_action);
					Navigation.PushAsync(new DishDetailsPage());
				}
			});

			CarouselMenuItemTapped3 = new Command((selectedItem) =>
			{
				if (selectedItem != null)
				{
					DishItemGroup a_dish_item_group = (DishItemGroup)selectedItem;

					if (a_dish_item_group.Dish3 == null)
						return;

					DishItem a_dish = a_dish_item_group.Dish3;

					DishDetailsPage.SelectedDishDate = DateTime.Today;
					DishDetailsPage.AvailableDishes = dishes;
					DishDetailsPage.SelectedDish = a_dish;

					HonestlyticsManager.RegisterEvent("DashboardHomePage", "CarouselMenuItemTapped3", UserEventType.user_action);
					Navigation.PushAsync(new DishDetailsPage());
				}
			});
		}

		/// <summary>
		/// Runs every 4 s and advances the news carousel one slot, wrapping to the first item. With
		/// 3 news items, position 2 becomes 3, and 3 % 3 == 0 resets it to 0. The News.Count &gt; 0
		/// guard keeps the modulo from dividing by zero when there is no news. The timer fires on a
		/// pool thread, so the carousel is moved on the UI thread.
		/// </summary>
		private void PTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			MainThread.BeginInvokeOnMainThread(() => {
				if (APPWorkSpace.UserConfig.News.Count > 0)
				{
					int nextPosition = carouselNews.Position + 1;

					if (nextPosition % APPWorkSpace.UserConfig.News.Count == 0)
					{
						nextPosition = 0;
					}

					carouselNews.Position = nextPosition;
				}
			});
		}

		private void AttachEvents()
		{
			// Each recognizer is attached once and subscribed once. A second call would attach
			// duplicates and fire each handler twice per tap.
			squareMerchants.GestureRecognizers.Add(squareMerchants_tap);
			squareMerchants_tap.Tapped += SquareMerchants_tap_Tapped;

			squareNews.GestureRecognizers.Add(squareNews_tap);
			squareNews_tap.Tapped += SquareNews_tap_Tapped;

			squareCancellation.GestureRecognizers.Add(squareCancellation_tap);
			squareCancellation_tap.Tapped += SquareCancellation_tap_Tapped;

			squareCalendar.GestureRecognizers.Add(squareCalendar_tap);
			squareCalendar_tap.Tapped += SquareCalendar_tap_Tapped;

			squareCredits.GestureRecognizers.Add(squareCredits_tap);
			squareCredits_tap.Tapped += SquareCredits_tap_Tapped;

			imgMenu.GestureRecognizers.Add(imgMenu_tap);
			imgMenu_tap.Tapped += imgMenu_tap_Tapped;

			imgProfile.GestureRecognizers.Add(imgProfile_tap);
			imgProfile_tap.Tapped += imgProfile_tap_Tapped;

			btnGoToUpdate.Clicked += btnGoToUpdate_Clicked;

			carouselMenu.PositionChanged += carouselMenu_PositionChanged;
		}

		private void carouselMenu_PositionChanged(object sender, Microsoft.Maui.Controls.PositionChangedEventArgs e)
		{

		}

		private void imgMenu_tap_Tapped(object sender, EventArgs e)
		{
			HonestlyticsManager.RegisterEvent("DashboardHomePage", "imgMenu", UserEventType.user_action);
			App.MenuIsPresented = true;
		}

		private void imgProfile_tap_Tapped(object sender, EventArgs e)
		{
			HonestlyticsManager.RegisterEvent("DashboardHomePage", "imgProfile", UserEventType.user_action);
			Navigation.PushAsync(new ProfilePage());
		}

		/// <summary>
		/// Config changes are ignored while the page is not visible. pActive is set in OnAppearing
		/// and cleared in OnDisappearing, so a hidden dashboard never pushes pages; the handler is
		/// added and removed there too, so the static event does not keep the page alive.
		/// </summary>
		private void APPWorkSpace_OnUserConfigChanged(object sender, EventArgs e)
		{
			if (pActive == false)
				return;
			// The password expiry date; null counts as expired in the check below.
			DateTime? pass = APPWorkSpace.UserConfig.User.ExpirePasswordDate;
			// The password and users-page checks run only when APPWorkSpace.Spid is false. The
			// name refresh below runs in every active case.
			if (APPWorkSpace.Spid == false)
			{
				// The current time, converted through DateUtilities.ConvertToGregorianCalendar, is
				// compared with the expiry date. An expiry of yesterday, or none at all, pushes
				// ChangePasswordPage.
				if (pass == null || DateUtilities.ConvertToGregorianCalendar(DateTime.Now) > pass)
				{
				
					MainThread.BeginInvokeOnMainThread(() => {
						Navigation.PushAsync(new ChangePasswordPage(false, null, APPWorkSpace.UserConfig, true));
					});
								
				} else if(APPWorkSpace.OpenUsersPage)
				{
					// The one-shot flag is cleared before the push is queued, so a later config
					// change does not open UsersPage a second time.
					APPWorkSpace.OpenUsersPage = false;
					MainThread.BeginInvokeOnMainThread(() => {
						Navigation.PushAsync(new UsersPage());
					});
				}
			}


			// UI work is posted to the main thread whichever thread raised the event.
			MainThread.BeginInvokeOnMainThread(() => {
				lblFullName.Text = APPWorkSpace.UserConfig.Fullname;
			}); 

		}
		void SquareCalendar_tap_Tapped(object sender, EventArgs e)
		{
			HonestlyticsManager.RegisterEvent("DashboardHomePage", "squareCalendar", UserEventType.user_action);
			Navigation.PushAsync(new CalendarPage());
		}
		void SquareCredits_tap_Tapped(object sender, EventArgs e)
		{
			HonestlyticsManager.RegisterEvent("DashboardHomePage", "squareCredits", UserEventType.user_action);
			StartHTTPGetElencoSaldiServizi();
		}

		/// <summary>
		/// A new request object is made on every tap, so each tap gets its own pair of handlers.
		/// </summary>
		private void StartHTTPGetElencoSaldiServizi()
		{
			HTTPGetElencoSaldiServizi a_request = new HTTPGetElencoSaldiServizi();
			a_request.OnComplete += requestElencoServizi_OnComplete;
			a_request.OnError += requestElencoServizi_OnError;
			a_request.Execute();
		}

		private void requestElencoServizi_OnError(object sender, EventArgs e)
		{
			// Any request error shows the same generic alert on the main thread.
			MainThread.BeginInvokeOnMainThread(() => DisplayAlert("Attenzione", "Errore generico", "OK"));
		}

		private async void requestElencoServizi_OnComplete(object sender, EventArgs e)
		{
			var values = (HTTPGetElencoSaldiServizi)sender;

			try
			{
				// The bearer token is appended as a "?token=" query parameter. Any failure to open
				// the browser is swallowed, so the user sees nothing.
				await Browser.OpenAsync(values.Service.UrlDatiServizi + "?token=" + APPWorkSpace.BearerToken, BrowserLaunchMode.SystemPreferred);
			}
			catch (Exception)
			{
			}
		}

		void SquareCancellation_tap_Tapped(object sender, EventArgs e)
		{
			HonestlyticsManager.RegisterEvent("DashboardHomePage", "squareCancellation", UserEventType.user_action);
			// TodayCancellation is created on first use so its Day can be set. CancellationPage
			// then gets the instance held in the user config.
			if (APPWorkSpace.UserConfig.TodayCancellation == null)
				APPWorkSpace.UserConfig.TodayCancellation = new MovementPresenceItem();

			APPWorkSpace.UserConfig.TodayCancellation.Day = DateTime.Today;
			CancellationPage.SelectedMovementPresence = APPWorkSpace.UserConfig.TodayCancellation;
			Navigation.PushAsync(new CancellationPage());
		}

		void SquareNews_tap_Tapped(object sender, EventArgs e)
		{
			HonestlyticsManager.RegisterEvent("DashboardHomePage", "squareNews", UserEventType.user_action);
			Navigation.PushAsync(new NewsPage());
		}

		void SquareMerchants_tap_Tapped(object sender, EventArgs e)
		{
			HonestlyticsManager.RegisterEvent("DashboardHomePage", "squareMerchants", UserEventType.user_action);
			Navigation.PushAsync(new PaymentsPage());
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// pActive is set before subscribing, so the handler is already enabled if the event
			// fires right away.
			pActive = true;
			APPWorkSpace.OnUserConfigChanged += APPWorkSpace_OnUserConfigChanged;
			// The day of the month is shown as two digits, so the 5th shows as "05".
			lblToday.Text = DateTime.Today.Day.ToString("00");
			HTTPGetUserConfig a_request = new HTTPGetUserConfig();
			a_request.OnComplete += HttpGetUserConfig_OnCompleteAsync;
			a_request.OnError += HttpGetUserConfig_OnError;

			com.albedex.daylunch.Core.LoginData a_logindata = com.albedex.daylunch.Core.LoginData.GetLoginData();
			// The bearer token is reloaded from stored login data only when there is no temporary
			// token.
			if(string.IsNullOrEmpty(APPWorkSpace.TemporaryToken))
			APPWorkSpace.BearerToken = a_logindata.Token;
			// Credentials are sent only for a non-Spid session that has no bearer token. Otherwise
			// the token is sent with the city code from APPWorkSpace.pCityCode.
			if (APPWorkSpace.Spid == false && string.IsNullOrEmpty(APPWorkSpace.BearerToken))
			{
				a_request.Username = a_logindata.Username;
				a_request.Password = a_logindata.Password;
				a_request.CityCode = a_logindata.CityCode;
			}
			else
			{
				a_request.Token = APPWorkSpace.BearerToken;
				a_request.CityCode = APPWorkSpace.pCityCode;
			}
			a_request.Execute();
		}

		private void HttpGetUserConfig_OnError(object sender, EventArgs e)
		{
			// Errors are only written to the console, and the page keeps whatever it already
			// shows.
			Console.WriteLine(e.ToString());
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Clearing pActive and unsubscribing together stops a hidden page from reacting to
			// config changes. It also keeps the static event from holding a reference to the page.
			pActive = false;
			APPWorkSpace.OnUserConfigChanged -= APPWorkSpace_OnUserConfigChanged;
			pTimer.Stop();
		}

		private async void HttpGetUserConfig_OnCompleteAsync(object sender, EventArgs e)
		{

			// On success the profile request starts, and PolicyPage is then pushed if the policy
			// is not yet subscribed. On failure Logout(false) is called.
			if (((HTTPGetUserConfig)sender).Result)
			{
				StartHTTPGetUserProfile();
				if (APPWorkSpace.UserConfig.PolicySubscribed == false)
					await Navigation.PushAsync(new PolicyPage(false));
			}
			else
			{
				((App)Application.Current).Logout(false);
			}
		}

		private void StartHTTPGetUserProfile()
		{
			var a_request = new HTTPGetUserProfile();
			a_request.OnComplete += HttpGetUserProfile_OnComplete;
			// Only OnComplete is subscribed for this request.
			a_request.Execute();
		}

		private async void HttpGetUserProfile_OnComplete(object sender, EventArgs e)
		{
			var values = (HTTPGetUserProfile)sender;

			// When Result is false, the previous profile and UI stay as they were.
			if (values.Result)
			{
				this.pUserProfile = values.UserProfile;
				
				UpdateUI();
			}
		}

		void btnGoToUpdate_Clicked(object sender, EventArgs e)
		{
			HonestlyticsManager.RegisterEvent("DashboardHomePage", "btnGoToUpdate", UserEventType.user_action);

			string shopAndroidAppLink = "";
			string shopIOSAppLink = "";

			// A package name that contains "areaschool" selects the "Nuova" store links. Any other
			// package uses the standard ones.
			if (AppInfo.PackageName.Contains("areaschool"))
			{
				shopAndroidAppLink = APPWorkSpace.UserConfig.LinkAppNuovaAndroid;
				shopIOSAppLink = APPWorkSpace.UserConfig.LinkAppNuovaIOS;
			}
			else
			{
				shopAndroidAppLink = APPWorkSpace.UserConfig.LinkAppAndroid;
				shopIOSAppLink = APPWorkSpace.UserConfig.LinkAppIOS;
			}

			// Only Android and iOS open a store link, and every other platform does nothing on
			// click.
			if (Device.RuntimePlatform == Device.Android)
			{
				Browser.Default.OpenAsync(new Uri(shopAndroidAppLink));
			}

			if (Device.RuntimePlatform == Device.iOS)
			{
				Browser.Default.OpenAsync(new Uri(shopIOSAppLink));
			}
		}
	}
}
