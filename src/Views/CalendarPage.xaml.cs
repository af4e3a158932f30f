/*
 * Shows one month as a fixed grid of calendar cells and colours each day from the presence records
 * the server returns for the visible range. SetCalendar works out the range, GenerateCalendar
 * builds one day item per date and binds it to a cell by index, and StartHTTPGetMovimentiPresenze
 * requests the records that MergeCalendarInformations then writes onto those items. The user
 * profile, fetched in OnAppearing, decides which weekdays are enabled; when it arrives the grid is
 * rebuilt and the records are requested again. Tapping an enabled day hands a movement item to
 * CancellationPage through a static property and navigates there. The date range fields and the
 * two day collections are shared by all of these steps.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using static com.albedex.velmevex.Core.APPWorkSpace;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using com.albedex.velmevex.ViewCells;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using System.Linq;


namespace com.albedex.velmevex.Views;

public partial class CalendarPage : ContentPage
{
    TapGestureRecognizer btnMonthPrev_tap = new TapGestureRecognizer();
    TapGestureRecognizer btnMonthNext_tap = new TapGestureRecognizer();
    DateTime pFromDate;
    DateTime pToDate;
    DateTime pCurrentDate;
    DateTime pFirstDateOfMonth;
    DateTime pLastDateOfMonth;
    DateTime pFirstDateOnCalendar;
    DateTime pLastDateOnCalendar;
    UserProfileItem pUserProfile;


    /// <summary>
    /// Holds the day items in grid order, so item i is bound to cell i; pCalendarDays holds the
    /// same items for lookup by date.
    /// </summary>
    CalendarDayItemCollection pCalendarDaysFlat = new CalendarDayItemCollection();
    CalendarDayItemGroups pCalendarDays = new Entities.CalendarDayItemGroups();
    /// <summary>
    /// Filled in the order the container lists its children, and GenerateCalendar binds by that
    /// index, so it must hold at least as many cells as the days generated.
    /// </summary>
    List<cellCalendar> lstCalendarCells = new List<cellCalendar>();

    /// <summary>
    /// Costruttore
    /// </summary>
    public CalendarPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();

        // Aggancio eventi
        AttachEvents();

        // Calendario
        InitCalendarUI();
        // No profile has been loaded yet at this point, so every day is built disabled until the
        // profile request in OnAppearing succeeds.
        SetCalendar(DateUtilities.ConvertToGregorianCalendar(DateTime.Today));
    }

    /// <summary>
    /// Inizializzazione interfaccia utente calendario
    /// </summary>
    void InitCalendarUI()
    {
        // Click celle
        foreach (View v in calendarContainer.Children)
        {
            if (v is cellCalendar)
            {
                cellCalendar cell = (v as cellCalendar);
                cell.Tapped += cell_Tapped;
                cell.LostFocus();
                lstCalendarCells.Add(cell);
            }
        }
    }


    /// <summary>
    /// Gestione tap cella calendario
    /// </summary>
    void cell_Tapped(object sender, EventArgs e)
    {
        // Item
        CalendarDayItem item = (CalendarDayItem)((cellCalendar)sender).BindingContext;

        // Registro intenzione utnete
        string sCat = "CalendarPage";
        // The action code carries the tapped day and month, e.g. day 5 of March gives
        // "calendarCellTapped_5_3".
        string sActCode = "calendarCellTapped_" + item.Day + "_" + item.Month;
        HonestlyticsManager.RegisterEvent(sCat, sActCode, UserEventType.user_action);

        // Open calendario
        OpenCalendarItem(item);
    }

    /// <summary>
    /// Calendario
    /// </summary>
    void SetCalendar(DateTime rifDate)
    {
        // Variabili
        pCurrentDate = rifDate;
        pFirstDateOfMonth = new DateTime(rifDate.Year, rifDate.Month, 1);
        pLastDateOfMonth = DateUtilities.LastDateInMonth(rifDate);
        pFirstDateOnCalendar = DateUtilities.BackTo(DayOfWeek.Monday, pFirstDateOfMonth);
        pLastDateOnCalendar = DateUtilities.ForwardTo(DayOfWeek.Sunday, pLastDateOfMonth);

        // Adds whole weeks to the end until the grid spans at least 42 days, e.g. a 35-day span
        // gets one extra week and reaches 42.
        while (((pLastDateOnCalendar.Subtract(pFirstDateOnCalendar).TotalDays + 1) < 42))
            pLastDateOnCalendar = pLastDateOnCalendar.AddDays(7);

        // Visualizzazione mese corrente
        lblCurrentMonth.Text = MonthSTR(pFirstDateOfMonth.Month) + " " + pFirstDateOfMonth.Year.ToString();
        // Rebuilding the day items discards any records merged for the previous month, so the data
        // is requested again right after.
        GenerateCalendar(pFirstDateOnCalendar, pLastDateOnCalendar);

        // Richiesta dati dal server
        StartHTTPGetMovimentiPresenze();
    }

    /// <summary>
    /// Nome mese come stringa
    /// </summary>
    public string MonthSTR(int month)
    {
        switch (month)
        {
            case 1:
                return "Gennaio";
            case 2:
                return "Febbraio";
            case 3:
                return "Marzo";
            case 4:
                return "Aprile";
            case 5:
                return "Maggio";
            case 6:
                return "Giugno";
            case 7:
                return "Luglio";
            case 8:
                return "Agosto";
            case 9:
                return "Settembre";
            case 10:
                return "Ottobre";
            case 11:
                return "Novembre";
            case 12:
                return "Dicembre";
            default:
                // Any value outside 1 to 12 is shown as its number, e.g. 13 gives "13".
                return month.ToString();
        }
    }

    /// <summary>
    /// Aggancio eventi
    /// </summary>
    void AttachEvents()
    {
        // Mese precedente
        btnPrevMonth.GestureRecognizers.Add(btnMonthPrev_tap);
        btnMonthPrev_tap.Tapped += btnPrevMonth_Clicked;

        // Mese successivo
        btnNextMonth.GestureRecognizers.Add(btnMonthNext_tap);
        btnMonthNext_tap.Tapped += btnNextMonth_Clicked;
    }

    /// <summary>
    /// Gestione avanzamento mese
    /// </summary>
    void btnNextMonth_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("CalendarPage", "btnNextMonth", UserEventType.user_action);
        // The day after the month's last date is always the first of the next month, so
        // SetCalendar moves forward by exactly one month.
        SetCalendar(pLastDateOfMonth.AddDays(1));
    }

    /// <summary>
    /// Gestione indietro mese
    /// </summary>
    void btnPrevMonth_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("CalendarPage", "btnPrevMonth", UserEventType.user_action);
        // The day before the first of the month lies in the previous month; SetCalendar takes the
        // month's first date from its year and month.
        SetCalendar(pFirstDateOfMonth.AddDays(-1));
    }

    /// <summary>
    /// OPEN ITEM CALENDAR
    /// </summary>
    void OpenCalendarItem(CalendarDayItem item)
    {
        // Days outside the profile's valid weekdays, or all days while no profile is loaded, are
        // disabled and cannot be opened.
        if (item == null) return;
        if (!item.IsEnabled) return;
        // In consultation mode the page is read-only. Tapping never opens the cancellation page, and
        // the matching legend items are hidden in OnAppearing.
        if (UserConfig.AppMode == Entities.AppManagementModes.Consultation) return;

        // Item
        CancellationPage.SelectedMovementPresence = item.MovementPresence;
        // A day without a server record, such as one marked only by a suspension range, gets a new
        // item carrying just its date and record type.
        if (CancellationPage.SelectedMovementPresence == null)
        {
            CancellationPage.SelectedMovementPresence = new MovementPresenceItem();
            CancellationPage.SelectedMovementPresence.Day = item.Date;
            CancellationPage.SelectedMovementPresence.RecordType = item.RecordType;
        }

        // Navighiamo verso la pagina di gestione
        Navigation.PushAsync(new CancellationPage());
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (UserConfig.AppMode == Entities.AppManagementModes.Consultation)
        {
            legend02.IsVisible = false;
            legend03.IsVisible = false;
            legend04.IsVisible = false;
            legend05.IsVisible = false;
            legend06.IsVisible = false;
        }

        // Video di presentazione
        StartGetVideo();

        // Profilo utente
        StartHTTPGetUserProfile();
    }

    void StartGetVideo()
    {
        // Rischiesta dei video presenze
        GetVideo request = new GetVideo();
        request.OnComplete += requestGetVideo_OnComplete;
        request.Sezione = "presenze";
        request.Execute();
    }

    void requestGetVideo_OnComplete(object sender, EventArgs e)
    {
        GetVideo request = sender as GetVideo;
        AvailableIconVideo(request.VideoVelmeVex);
    }

    /// <summary>
    /// Both a null and an empty list clear the header's video section; only a non-empty list sets
    /// it to the "presenze" section.
    /// </summary>
    void AvailableIconVideo(List<VideoTutorial> videos)
    {
        pageHeader.VideoVelmeVex = videos;
        if (videos == null)
        {
            pageHeader.VideoSection = null;
            return;
        }

        if (videos.Count == 0)
        {
            pageHeader.VideoSection = null;
            return;
        }

        pageHeader.VideoSection = "presenze";
    }

    void StartHTTPGetUserProfile()
    {
        HTTPGetUserProfile request = new();
        request.OnComplete += HttpGetUserProfile_OnComplete;
        request.Execute();
    }

    /// <summary>
    /// On a failed request nothing changes, and the grid keeps the disabled days it was built with.
    /// </summary>
    async void HttpGetUserProfile_OnComplete(object sender, EventArgs e)
    {
        HTTPGetUserProfile request = (HTTPGetUserProfile)sender;
        if (request.Result)
        {
            // Profilo utente
            pUserProfile = request.UserProfile;

            // Calendario
            GenerateCalendar(pFirstDateOnCalendar, pLastDateOnCalendar);

            // Richiesta dati dal server
            StartHTTPGetMovimentiPresenze();
        }
    }

    void StartHTTPGetMovimentiPresenze()
    {
        HTTPGetMovimentiPresenze request = new();
        request.OnComplete += HttpGetMovimentiPresenze_OnComplete;
        // The request covers the whole grid, so it also fetches days of the neighbouring months
        // that are shown.
        request.FromDate = pFirstDateOnCalendar;
        request.ToDate = pLastDateOnCalendar;
        request.Execute();
    }

    void HttpGetMovimentiPresenze_OnComplete(object sender, EventArgs e)
    {
        HTTPGetMovimentiPresenze request = (HTTPGetMovimentiPresenze)sender;
        // A reply for a grid other than the one now shown (the month was changed since) is ignored.
        if (request.Result && request.FromDate == pFirstDateOnCalendar)
        {
            List<MovementPresenceItem> movementPresences = request.MovementPresences;
            // Runs only if the reply's start date still matches the grid, which holds only until
            // the month is changed again.
            MergeCalendarInformations(movementPresences);
        }
    }

    /// <summary>
    /// Generazione calendario
    /// </summary>
    void GenerateCalendar(DateTime From, DateTime To)
    {
        // Dizionario giorni calendario
        pCalendarDays.Clear();
        // Both collections are cleared together because the binding loop below pairs them by
        // position with the cells.
        pCalendarDaysFlat.Clear();

        // Generazione
        DateTime iDate = From;
        // A do-while, so the From date is always added even when To is earlier; the ContainsDate
        // check keeps a date from being added twice.
        do
        {
            // Ricerca
            if (!pCalendarDays.ContainsDate(iDate))
            {
                // Creazione
                CalendarDayItem item = new CalendarDayItem();
                item.Date = iDate;

                // Is enabled
                if (pUserProfile == null)
                    item.IsEnabled = false;
                else
                    item.IsEnabled = pUserProfile.IsValidDayOfWeek(item.Date.DayOfWeek);

                // Gestione giorni al di fuori del mese
                if (iDate.Month != pFirstDateOfMonth.Month)
                    item.OutOfMonthView = true;
                else
                    item.OutOfMonthView = false;

                // Inserimento
                pCalendarDays.AddItem(item);
                pCalendarDaysFlat.Add(item);
            }

            // Incremento
            iDate = iDate.AddDays(1);
        }
        while (iDate <= To); // Fino a data riferimento

        // Date da a
        pFromDate = From;
        // pFromDate is read later by MergeCalendarInformations to set the default end of a
        // suspension.
        pToDate = To;

        // Associazione modello View
        for (int i = 0; i < pCalendarDaysFlat.Count; i++)
            lstCalendarCells[i].BindingContext = pCalendarDaysFlat[i];
    }

    /// <summary>
    /// Merge delle presenze con le modifiche, gite e servizi sotto sospensione
    /// </summary>
    void MergeCalendarInformations(List<MovementPresenceItem> PresenceList)
    {
        // Keyed by date-only text, it records which record type currently owns each day so that a
        // closure with booking (C) wins over other types.
        Dictionary<string, RecordTypes> SuspendedDays = new Dictionary<string, RecordTypes>();

        // (Modifica, Gite, Chiusure)
        foreach (MovementPresenceItem rm in PresenceList.Where(x => x.RecordType != RecordTypes.S && x.RecordType != RecordTypes.A))
        {
            // Verifica data
            if (pCalendarDays.ContainsDate(rm.Day))
            {
                // Dizionario giorni calendario
                CalendarDayItem day = pCalendarDays[rm.Day];

                // Registro
                if (!SuspendedDays.ContainsKey(DateUtilities.GetOnlyDate(day.Date)))
                {
                    SuspendedDays.Add(DateUtilities.GetOnlyDate(day.Date), rm.RecordType);
                }
                else
                {
                    RecordTypes existingRecordType = SuspendedDays[DateUtilities.GetOnlyDate(day.Date)];
                    // Once a day holds C, any later record of another type is skipped entirely,
                    // leaving the day as it is. A new C record replaces a stored non-C type, and
                    // when both or neither are C the later record simply overwrites the day.
                    if (existingRecordType == RecordTypes.C && rm.RecordType != RecordTypes.C)
                        continue;

                    if (existingRecordType != RecordTypes.C && rm.RecordType == RecordTypes.C)
                    {
                        SuspendedDays.Remove(DateUtilities.GetOnlyDate(day.Date));
                        SuspendedDays.Add(DateUtilities.GetOnlyDate(day.Date), rm.RecordType);
                    }
                }

                // Assegnazione
                day.MovementPresence = rm;
                // A "white" record shows its own description, and for R and unlisted types a
                // different colour from GetColor.
                if (rm.White)
                {
                    day.Subject = rm.WhiteDesc;
                    day.RecordType = rm.RecordType;
                    day.Color = GetColor(rm.RecordType, rm.White);
                }
                else
                {
                    day.Subject = GetDescription(rm.RecordType);
                    day.Color = GetColor(rm.RecordType, rm.White);
                    day.RecordType = rm.RecordType;
                }



            }
        }

        // (Inizio, Fine) Servizio sotto sospensione
        foreach (MovementPresenceItem rm in PresenceList.Where(x => x.RecordType == RecordTypes.S).OrderBy(x => x.Day).ThenBy(x => x.InsertDate))
        {
            // Inizio Sospensione
            DateTime from = rm.Day;

            // Calcolo Fine
            MovementPresenceItem subItemTo = PresenceList.OrderBy(x => x.Day).ThenBy(x => x.InsertDate).FirstOrDefault(x => x.Day >= from && x.RecordType == RecordTypes.A);

            // A suspension ends the day before the first reactivation (A) on or after its start.
            // With no reactivation it runs to the end of the fourth month after the month of the
            // grid's first date, e.g. a grid starting on 26 February gives 1 February, then 1
            // July, then 30 June.
            DateTime to;
            if (subItemTo == null)
            {
                DateTime dt = new DateTime(pFromDate.Year, pFromDate.Month, 1);
                dt = dt.AddMonths(5);

                to = dt.AddDays(-1);
            }
            else
            {
                DateTime dt = subItemTo.Day;
                to = dt.AddDays(-1);
            }

            DateTime iDate = from;
            // A do-while, so the start day is marked even if the range is empty, e.g. S and A on
            // the same day give an end one day before the start, yet the start day is still set to
            // S.
            do
            {
                if (pCalendarDays.ContainsDate(iDate))
                {
                    // Dizionario giorni calendario
                    CalendarDayItem day = pCalendarDays[iDate];
                    // Disabled days and days already holding a closure with booking keep their
                    // state; any other type, including one set by the first loop, is overwritten
                    // with S.
                    if (day.IsEnabled && day.RecordType != RecordTypes.C)
                    {
                        // A suspended day has no record of its own: the cancellation page gets a
                        // new item for that day.
                        day.MovementPresence = null;
                        day.Subject = GetDescription(RecordTypes.S);
                        day.Color = GetColor(RecordTypes.S);
                        day.RecordType = RecordTypes.S;
                    }
                }

                iDate = iDate.AddDays(1);
            }
            while (iDate <= to);
        }
    }

    /// <summary>
    /// Color by type
    /// </summary>
    Color GetColor(RecordTypes RecordType, bool white = false)
    {
        // The white flag only changes the colour for R and for types not listed here, where it
        // gives a colour instead of transparent.
        switch (RecordType)
        {
            case RecordTypes.P:
                return Color.FromHex("#51a051");
            case RecordTypes.R:
                if (white)
                    return Color.FromHex("#838CC3");
                return Color.FromHex("#ffae1a");
            case RecordTypes.S:
                return Color.FromHex("#FF1A1A");
            case RecordTypes.A:
                return Colors.Transparent;
            case RecordTypes.N:
                return Color.FromHex("#000000");
            case RecordTypes.C:
                return Colors.DarkGray;
            default:
                if (white)
                    return Color.FromHex("#ff00ff");
                return Colors.Transparent;
        }
    }

    /// <summary>
    /// Descrizione da Type
    /// </summary>
    string GetDescription(RecordTypes RecordType)
    {
        // An unlisted type shows its enum name between three asterisks.
        switch (RecordType)
        {
            case RecordTypes.P:
                return "Presente";
            case RecordTypes.R:
                return "Disdetta giornaliera";
            case RecordTypes.S:
                return "Servizio sospeso";
            case RecordTypes.A:
                return "Riattivazione";
            case RecordTypes.N:
                return "Giorno di chiusura senza prenotazione";
            case RecordTypes.C:
                return "Giorno di chiusura con prenotazione";
            default:
                return "***" + RecordType.ToString() + "***";
        }
    }
}
