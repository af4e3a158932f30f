using com.albedex.velmevex.Core;
using static com.albedex.velmevex.Core.APPWorkSpace;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.ViewCells;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using com.albedex.velmevex.mobile.Logs.Entities;
using Microsoft.Maui.Controls; 

namespace com.albedex.velmevex.Views
{

    /// <summary>
    /// Classe dedicata al Menú
    /// </summary>
    public partial class MenuPage : ContentPage
    {

        /// <summary>
        ///Property dedicata al primo lunedi della settimana corrente
        /// </summary>
        private DateTime pFirstMonday;
        /// <summary>
        ///Property dedicata alla data corrente 
        /// </summary>
        private DateTime pCurrentDay;
        /// <summary>
        /// Lista dei piatti del menù corrente
        /// </summary>
        private List<Entities.DishItem> dishes;
        /// <summary>
        /// Oggetto utilizzato per il tocco sui giorni della settimana
        /// </summary>
        TapGestureRecognizer dayTap = new TapGestureRecognizer();

        /// <summary>
        /// Costruttore della classe
        /// </summary>
        public MenuPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            AttachEvents();
            CarouselMenuItemTapped = new Command((object v) => {
                if (v != null)
                {
                    Entities.DishItem selectedDish =
                        (Entities.DishItem)v;
                    // Unlike item selection, this command does not set AvailableDishes, so the
                    // details page keeps whatever list was set before.
                    DishDetailsPage.SelectedDishDate = DateTime.Today;
                    DishDetailsPage.SelectedDish = selectedDish;
                    Navigation.PushAsync(new DishDetailsPage());
                }
            });

            this.pCurrentDay = DateTime.Today;
            // pFirstMonday is the Monday at or before today, the base of every weekday offset on
            // this page.
            this.pFirstMonday = DateUtilities.BackTo(DayOfWeek.Monday,this.pCurrentDay);

        }

        private void AttachEvents()
        {
            btn00.Clicked += btnDay_Clicked;
            btn01.Clicked += btnDay_Clicked;
            btn02.Clicked += btnDay_Clicked;
            btn03.Clicked += btnDay_Clicked;
            btn04.Clicked += btnDay_Clicked;
            btn05.Clicked += btnDay_Clicked;
            btn06.Clicked += btnDay_Clicked;

            // One shared TapGestureRecognizer serves all seven frames; DayTap_Tapped tells the day
            // apart by comparing sender with each frame, so a new frame must be added both here
            // and there.
            frameDay0.GestureRecognizers.Add(dayTap);
            frameDay1.GestureRecognizers.Add(dayTap);
            frameDay2.GestureRecognizers.Add(dayTap);
            frameDay3.GestureRecognizers.Add(dayTap);
            frameDay4.GestureRecognizers.Add(dayTap);
            frameDay5.GestureRecognizers.Add(dayTap);
            frameDay6.GestureRecognizers.Add(dayTap);

            dayTap.Tapped += DayTap_Tapped;

            flvFunctions.ItemSelected += FlvFunctions_ItemSelected;
        }

        /// <summary>
        /// Funzione dedicata al tocco su un giorno della settimana
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayTap_Tapped(object sender,
            EventArgs e)
        {
            HonestlyticsManager.RegisterEvent("MenuPage", "DayTap_Tapped", UserEventType.user_action);

            // The offset is counted from pFirstMonday, so frameDay0 is Monday and frameDay6 is
            // Sunday of the same week; a sender matching no frame falls back to Monday.
            int incrementDays = 0;
            if (sender == frameDay0)
                incrementDays = 0;
            if (sender == frameDay1)
                incrementDays = 1;
            if (sender == frameDay2)
                incrementDays = 2;
            if (sender == frameDay3)
                incrementDays = 3;
            if (sender == frameDay4)
                incrementDays = 4;
            if (sender == frameDay5)
                incrementDays = 5;
            if (sender == frameDay6)
                incrementDays = 6;

            // The day is always rebuilt from pFirstMonday, which is set only in the constructor,
            // so taps never leave the week that was current when the page was built.
            this.pCurrentDay = this.pFirstMonday.AddDays(incrementDays);
            this.LoadMenu();
        }

        /// <summary>
        /// Evento dedicato alla selezione di un id della listView 
        /// </summary>
        /// <param name="sender"> oggetto sender </param>
        /// <param name="e"> SelectedItemChangedEventArgs </param>
        private void FlvFunctions_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            HonestlyticsManager.RegisterEvent("MenuPage", "FlvFunctions_ItemSelected", UserEventType.user_action);

            // ItemSelected also fires when the selection is cleared, so a null SelectedItem must
            // not navigate.
            if (flvFunctions.SelectedItem != null)
            {
                Entities.DishItem selectedDish =
                    (Entities.DishItem)flvFunctions.SelectedItem;

                // The details page gets the day shown, pCurrentDay, since the dish details are
                // requested by date.
                DishDetailsPage.SelectedDishDate = this.pCurrentDay;
                // DishDetailsPage receives the whole list of the shown day through static members,
                // so the last page that sets them decides what the details page sees.
                DishDetailsPage.AvailableDishes = this.dishes;
                DishDetailsPage.SelectedDish = selectedDish;

                Navigation.PushAsync(new DishDetailsPage());
            }



        }

        /// <summary>
        /// Funzionalità dedicata al tasto base del menù
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDay_Clicked(object sender, EventArgs e)
        {
            // The event is logged under the sender's type name, which is the same for all seven
            // buttons.
            HonestlyticsManager.RegisterEvent("MenuPage", sender.GetType().Name, UserEventType.user_action);

            // Same mapping as the day frames: btn00 is Monday, btn06 is Sunday, and an unknown
            // sender gives Monday.
            int incrementDays = 0;
            if (sender == btn00)
                incrementDays = 0;
            if (sender == btn01)
                incrementDays = 1;
            if (sender == btn02)
                incrementDays = 2;
            if (sender == btn03)
                incrementDays = 3;
            if (sender == btn04)
                incrementDays = 4;
            if (sender == btn05)
                incrementDays = 5;
            if (sender == btn06)
                incrementDays = 6;

            this.pCurrentDay = this.pFirstMonday.AddDays(incrementDays);
            this.LoadMenu();
        }
        /// <summary>
        /// Funzionalità di default per l'apertura a richiamo di una pagina
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The menu is reloaded every time the page appears, including on return from the
            // details page, for the day last chosen.
            this.LoadMenu();
        }

        /// <summary>
        /// Metodo dedicato all'ottenimento del menu indicando 
        /// come riferimento la data corrente selezionata
        /// </summary>
        public void LoadMenu()
        {
            switch (pCurrentDay.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    lblDay.Text = "Lunedì";
                    break;
                case DayOfWeek.Tuesday:
                    lblDay.Text = "Martedì";
                    break;
                case DayOfWeek.Wednesday:
                    lblDay.Text = "Mercoledì";
                    break;
                case DayOfWeek.Thursday:
                    lblDay.Text = "Giovedì";
                    break;
                case DayOfWeek.Friday:
                    lblDay.Text = "Venerdì";
                    break;
                case DayOfWeek.Saturday:
                    lblDay.Text = "Sabato";
                    break;
                case DayOfWeek.Sunday:
                    lblDay.Text = "Domenica";
                    break;

            }
            // This overwrites the Italian weekday name set by the switch above, so lblDay shows
            // the culture-formatted day name and date, e.g. "lunedì 03/06" under an Italian
            // culture.
            lblDay.Text = pCurrentDay.ToString("dddd dd/MM");

            // The user's diet takes precedence over the standard menu when it is enabled in
            // UserConfig.
            if (UserConfig.VisualizzaSoloDietaUtenteComunicaMenu)
            { // Richiesta del menu della dieta dell'utente, che ha la precedenza sul menu standard
                var request = new HTTPGetDayMenuByDietId();
                // The handler is attached before Execute so that a request completing at once
                // still reaches it.
                request.OnComplete += requestDietaID_OnComplete;
                request.Date = this.pCurrentDay;
                request.DietaID = UserConfig.DietaUtenteComunicaMenu;
                request.Execute();
            }
            else
            { // Standard: chiamata del menù normale
                var request = new HTTPGetDayMenu();
                request.OnComplete += HttpGetDaymenu_OnComplete;
                request.Date = this.pCurrentDay;
                request.Execute();
            }
        }

        private void requestDietaID_OnComplete(object sender, EventArgs e)
        {
            HTTPGetDayMenuByDietId request = (HTTPGetDayMenuByDietId)sender;

            // On a failed request the list and dishes keep the previous day's content, so the
            // label may name a day whose dishes are not shown. A reply for a day other than the
            // one now shown is ignored.
            if (request.Result && request.Date == this.pCurrentDay)
            {
                this.dishes = request.MenuDay.Dishes;
                this.flvFunctions.ItemsSource = this.dishes;
            }
        }

        /// <summary>
        /// Funzione dedicata al completamento della richiesta del menu del giorno
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HttpGetDaymenu_OnComplete(object sender,
            EventArgs e)
        {
            HTTPGetDayMenu request =
                (HTTPGetDayMenu)sender;

            if (request.Result && request.Date == this.pCurrentDay)
            {
                this.dishes = request.MenuDay.Dishes;
                this.flvFunctions.ItemsSource = this.dishes;
            }
        }

        /// <summary>
        /// Comando eseguito alla selezione di un piatto
        /// </summary>
        public ICommand CarouselMenuItemTapped { get; set; }
    }
}
