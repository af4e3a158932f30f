// Tests of the dashboard area (issue 5): the home page, the side menu, meals, the attendance calendar and meal
// cancellation, news, videos and support, each job through the app's pages in the headless host against the server.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;
using Xunit.Abstractions;

namespace Tests;

/// <summary>Sign-in and server look-ups shared by the dashboard tests.</summary>
static class Dash
{
    /// <summary>
    /// Italian culture for the weekday and month names the app's labels use, as in DayLabel and the
    /// calendar's month heading.
    /// </summary>
    public static readonly CultureInfo It = CultureInfo.GetCultureInfo("it-IT");
    /// <summary>
    /// Status dot colours as they appear after "●" in the screen text; Cells reads them back in
    /// this form.
    /// </summary>
    public const string Green = "#51A051", Orange = "#FFAE1A", Violet = "#838CC3", Red = "#FF1A1A";

    /// <summary>The day's own record on the server (P, R, R+bianco...), S/A marks left out.</summary>
    public static string DayRecord(ServerFixture server, string token, DateTime day)
    {
        // Asks the server for a range of one day, from and to the same date.
        var json = server.Api($"GetMovimentiPresenze?dal={day:yyyy-MM-dd}&al={day:yyyy-MM-dd}", token);
        // First throws when the day has no record other than S or A, which fails the calling test.
        var r = JsonDocument.Parse(json).RootElement.EnumerateArray()
            .First(x => x.GetProperty("Giorno").GetString() == day.ToString("yyyy-MM-dd") && x.GetProperty("TipoRecord").GetString() is not ("S" or "A"));
        // For example TipoRecord "R" with Bianco true gives "R+bianco".
        return r.GetProperty("TipoRecord").GetString() + (r.GetProperty("Bianco").GetBoolean() ? "+bianco" : "");
    }

    /// <summary>The calendar's 42 day cells in grid order: the day number and its status dot ("" when none).</summary>
    public static List<(int Day, string Dot)> Cells(string screen) =>
        Regex.Matches(screen, @"tappable ""(?:●#2B586A \| )?(\d+)(?: \| ●(#\w+))?""")
            .Select(m => (int.Parse(m.Groups[1].Value), m.Groups[2].Value)).ToList();

    /// <summary>The dot of a day of the shown month (day numbers up to 22 appear once before the next month's).</summary>
    public static string Dot(string screen, int day) => Cells(screen).First(c => c.Day == day).Dot;

    /// <summary>Days of the shown month with a green (present) dot, numbers up to 22 so that "tap N" is unambiguous.</summary>
    public static List<int> GreenDays(string screen)
    {
        // The month starts at the first cell numbered 1, after any days of the previous month, and
        // ends before the next cell numbered 1, the next month's first; i == 0 keeps the starting
        // 1. A month starting on Wednesday has two padding cells, so the walk begins at index 2.
        var cells = Cells(screen);
        return cells.Skip(cells.FindIndex(c => c.Day == 1)).TakeWhile((c, i) => i == 0 || c.Day != 1)
            .Where(c => c.Dot == Green && c.Day <= 22).Select(c => c.Day).ToList();
    }

    /// <summary>The CancellationPage's heading for a day.</summary>
    public static string DayLabel(DateTime d) => d.ToString("dddd dd/MMM", It).ToUpper();
}

/// <summary>
/// A collection of its own gives this class its own ServerFixture; by xUnit's default, separate
/// collections may run in parallel.
/// </summary>
[CollectionDefinition(nameof(DashboardTests))]
public class DashboardCollection : ICollectionFixture<ServerFixture> { }

[Collection(nameof(DashboardTests))]
public class DashboardTests(ServerFixture server, ITestOutputHelper output)
{
    [Fact]
    public void Home_ShowsNameStateRotatingNewsTilesBalanceAndTodaysDishes()
    {
        // Marta eats every day (cancellation mode), prepaid, five vegetarian dishes a day shown by diet
        using var phone = HostSession.SignIn(server, output, "100260", "Sempre2024!");
        // AssertShows returns the screen; the dishes line is checked from pasta.png on, with the
        // other dishes' images under the server's img path.
        var home = phone.AssertShows("label \"Marta Gallo\"", "shape ●#90EE90", "label \"Attivo\"", "carousel position=0 (2 rows)",
            "[0] img:news.png | Menu invernale", "tappable \"img:cancellation2.png | Disdici\"", "tappable \"20,00€ | Saldo\"",
            "tappable \"img:pagamenti2.png | Pagamenti\"", "label \"Il menù di oggi\"",
            "pasta.png | img:" + server.Url + "img/frittata.png | img:" + server.Url + "img/insalata.png | img:" + server.Url + "img/risotto.png");
        Assert.Matches(@"\[1\] img:\S+/frutta\.png($|\n)", home);   // five dishes: a tile row of four, then one
        // No "aggiorna" text such as the blocked-version notice carries, and no News tile for this
        // cancellation-mode user.
        Assert.DoesNotContain("aggiorna", home);
        Assert.DoesNotContain("News\"", home);

        // 4300 ms is long enough for the test to expect one automatic step, which position=1 then
        // confirms.
        phone.Do("wait 4300");   // the news carousel moves on by itself
        phone.AssertShows("carousel position=1 (2 rows)");
    }

    [Fact]
    public void Home_ConfigRefusedByTheServer_LogsOut()
    {
        using var phone = HostSession.SignIn(server, output, "200101", "Valle2024!", "Val");
        // Builds the ChangePassword form, repeating the new password for confirmation.
        var form = (string o, string n) => new Dictionary<string, string> { ["OldPassword"] = o, ["NewPassword"] = n, ["NewPassword2"] = n };
        // The change must be accepted first, or the app would not meet the refusal checked below.
        Assert.Contains("true", server.Api("ChangePassword", ServerFixture.Token("200101", "Valle2024!", "1002"), form("Valle2024!", "Valle2025!x")));
        // The finally block restores the old password on the shared server even when an assertion
        // fails, so later sign-ins as 200101 against this fixture still work.
        try
        {
            phone.Do("tap Calendario");
            phone.Do("back");                     // the dashboard reloads the config: the old credentials are refused
            phone.Do("wait 4500");                // and no news timer is left behind
            phone.AssertShows("== LoginPage", "button #btnAccedi \"Accedi\"");
        }
        finally { server.Api("ChangePassword", ServerFixture.Token("200101", "Valle2025!x", "1002"), form("Valle2025!x", "Valle2024!")); }
    }

    [Fact]
    public void SideMenu_EachEntryOpensItsPageAndCloses_PagamentiFolds()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        phone.Do("tap icon_menu");
        // Folded, the menu lists 13 rows.
        phone.AssertShows("== DashboardMenuPage \"Menu\" (menu open)", "collection #lstMenu (13 rows)");
        phone.Do("tap Pagamenti");
        // Unfolding Pagamenti adds seven rows and turns its arrow down.
        phone.AssertShows("collection #lstMenu (20 rows)", "Pagamenti | img:freccia_bottom_blue.png", "| Ricariche |", "| Esercenti |");
        // Each entry must open its own page with the menu closed; both declaration entries lead to
        // DichiarazionePage.
        foreach (var (entry, page) in new[] { ("Profilo", "ProfilePage"), ("Delegati Accessi", "DelegatesPage"), ("Iscrizioni", "IscrizioniPage"),
                     ("Calendario", "CalendarPage"), ("Storico operazioni", "OperationsHistoryPage"), ("Ricariche", "PaymentsPage"),
                     ("Estratto conto", "EstrattoContoPage"), ("Dichiarazione 730", "DichiarazionePage"), ("Dichiarazione Welfare", "DichiarazionePage"),
                     ("Esercenti", "MerchantsPage"), ("Menù", "MenuPage"), ("Lista utenti", "UsersPage"), ("News", "NewsPage"), ("Comunicazioni", "CommunicationsPage") })
        {
            phone.Do("tap " + entry);
            var screen = phone.Show();
            // The message carries the entry and the screen, so a failure shows which entry went
            // wrong.
            Assert.True(screen.StartsWith("== " + page) && !screen.Contains("(menu open)"), $"{entry}:\n{screen}");
            // Back leaves the page and menu reopens it; Pagamenti stays unfolded, which keeps
            // Ricariche, Estratto conto and Esercenti tappable.
            phone.Do("back");
            phone.Do("menu");
        }
        phone.Do("tap Pagamenti");
        // A second tap folds it again: 13 rows and a right arrow.
        phone.AssertShows("collection #lstMenu (13 rows)", "Pagamenti | img:freccia_dx_blue.png");
    }

    [Fact]
    public void TodaysDish_OpensItsDetails_RecipeIngredientsAndNextPrevious()
    {
        using var phone = HostSession.SignIn(server, output, "100260", "Sempre2024!");
        phone.Do("tap pasta");
        // The details open on the tapped dish, with its own ingredient rows.
        phone.AssertShows("== DishDetailsPage \"Pasta al pomodoro\"", "[0] img:" + server.Url + "img/pasta.png | ●#FFFFFF | Pasta di semola | 80 | 280 | 56",
            "Passata di pomodoro | 60 | 20 | 4");
        phone.AssertNotShows("Ricetta");
        phone.Do("tap imgInfo");
        phone.AssertShows("label \"Ricetta\"", "label #lblInformations \"Pasta di semola cotta al dente con sugo di pomodoro e basilico.\"");
        // btnForward moves to the day's next dish in the home order, Frittata after pasta, and
        // btnBack returns to pasta.
        phone.Do("tap btnForward");
        phone.AssertShows("label #lblDishName \"Frittata di verdure\"", "Uova | 60 | 90 | 1");
        phone.Do("tap btnBack");
        phone.AssertShows("label #lblDishName \"Pasta al pomodoro\"");
    }

    [Fact]
    public void WeekMenu_ADayOfTheWeek_DishDetailsAreThoseOfThatDay()
    {
        // Merluzzo is served on Wednesdays only, Frittata on Tuesdays and Fridays: a day other than today's
        bool wednesday = DateTime.Today.DayOfWeek == DayOfWeek.Wednesday;
        // On a Wednesday n picks Tuesday, otherwise Wednesday, so the day opened is never today.
        int n = wednesday ? 1 : 2;
        // ((int)DayOfWeek + 6) % 7 counts days since Monday, with Sunday as 6: on a Thursday it is
        // 3, giving Monday, and adding n = 2 gives Wednesday; frameDay{n} is thus the weekday n
        // days after Monday.
        var day = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7) + n);
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        phone.Do("menu");
        phone.Do("tap Menù");
        phone.Do("tap frameDay" + n);
        phone.AssertShows($"label #lblDay \"{day.ToString("dddd dd/MM", Dash.It)}\"");
        // On a Wednesday the Tuesday menu is checked through Frittata, otherwise the Wednesday
        // menu through Merluzzo.
        phone.Do("select flvFunctions " + (wednesday ? "Frittata di verdure" : "Merluzzo al forno"));
        phone.AssertShows("== DishDetailsPage", wednesday ? "Uova | 60 | 90 | 1" : "Merluzzo | 100 | 82 | 0");
    }

    [Fact]
    public void Calendar_ShowsTheMonthsStatusesAndLegend_MovesByMonth_DaysOffOpenNothing()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        phone.Do("tap Calendario");
        // Italian month names come lower-case, so It capitalises the first letter: "dicembre 2026"
        // becomes "Dicembre 2026".
        string Month(DateTime d) => It(d.ToString("MMMM yyyy", Dash.It));
        var screen = phone.AssertShows($"label #lblCurrentMonth \"{Month(DateTime.Today)}\"", "image #videos icon_play_white.png",
            "label \"Presente\"", "label \"Disdetta\"", "label \"Sospensione\"", "label \"Pasto bianco\"", "label \"Chiuso\"", "label \"Gita/Altro\"");
        var cells = Dash.Cells(screen);
        // Six rows of seven days, whatever the month's length.
        Assert.Equal(42, cells.Count);
        Assert.Contains(cells, c => c.Dot == Dash.Green);
        Assert.All(cells.Where((c, i) => i % 7 >= 5), c => Assert.Equal("", c.Dot));   // Luca eats Monday to Friday

        // Cell 5 of the first row is a Saturday, possibly of the previous month; tapping a day
        // with no dot leaves the calendar in place.
        phone.Do("tap " + cells[5].Day);   // a Saturday
        phone.AssertShows("== CalendarPage");
        phone.Do("tap btnNextMonth");
        phone.AssertShows($"label #lblCurrentMonth \"{Month(DateTime.Today.AddMonths(1))}\"");
        phone.Do("tap btnPrevMonth");
        // Two steps back land on the previous month, which must also show present days.
        phone.Do("tap btnPrevMonth");
        Assert.Contains(Dash.Cells(phone.AssertShows($"label #lblCurrentMonth \"{Month(DateTime.Today.AddMonths(-1))}\"")), c => c.Dot == Dash.Green);
    }

    /// <summary>
    /// Upper-cases only the first character; an empty string throws IndexOutOfRangeException.
    /// </summary>
    static string It(string s) => char.ToUpper(s[0]) + s[1..];

    [Fact]
    public void CalendarDay_CancelAndUndo_ReachTheServerAndShow_APastDayIsRefused()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        var token = ServerFixture.Token("100234", "Pasta2024!");
        phone.Do("tap Calendario");
        phone.Do("tap btnNextMonth");
        // The first present day of next month, so it lies in the future and can be changed.
        int n = Dash.GreenDays(phone.Show())[0];
        var day = new DateTime(DateTime.Today.AddMonths(1).Year, DateTime.Today.AddMonths(1).Month, n);

        phone.Do("tap " + n);
        // The heading comes from DayLabel, the Italian weekday and abbreviated month upper-cased;
        // calendar.png marks a cancellation still to make.
        phone.AssertShows("== CancellationPage", $"#lblCancellationDate \"{Dash.DayLabel(day)}\"", "#lblCancToday \"Disdetta giornaliera\"", "#imgCancToday calendar.png");
        // Cancelling returns to the calendar with an orange dot and an R record on the server.
        phone.Do("tap frameToday");
        Assert.Equal(Dash.Orange, Dash.Dot(phone.AssertShows("== CalendarPage"), n));
        Assert.Equal("R", Dash.DayRecord(server, token, day));

        phone.Do("tap " + n);
        // Opened again, the same frame now undoes the cancellation, and deactivation is disabled.
        phone.AssertShows("#lblCancToday \"cancellazione\"", "#imgCancToday cancellation.png", "#imgDeactivate deactivate_disable.png");
        phone.Do("tap frameToday");
        Assert.Equal(Dash.Green, Dash.Dot(phone.AssertShows("== CalendarPage"), n));
        Assert.Equal("P", Dash.DayRecord(server, token, day));

        // Two steps back reach the previous month, whose days the server refuses to change: the
        // alert shows and the page stays.
        phone.Do("tap btnPrevMonth");
        phone.Do("tap btnPrevMonth");
        phone.Do("tap " + Dash.GreenDays(phone.Show())[0]);
        phone.Do("tap frameToday");
        phone.AssertShows("== CancellationPage", "dialog [alert] Operazione non riuscita: Non è possibile modificare un giorno già trascorso (OK)");
    }

    [Fact]
    public void Disdici_CancelsTodayFromTheDashboard_AndOffersTheUndoAfterwards()
    {
        using var phone = HostSession.SignIn(server, output, "100260", "Sempre2024!");
        var token = ServerFixture.Token("100260", "Sempre2024!");
        phone.Do("tap Disdici");
        phone.AssertShows("== CancellationPage", $"#lblCancellationDate \"{Dash.DayLabel(DateTime.Today)}\"", "#imgCancToday calendar.png");
        phone.Do("tap frameToday");
        // Cancelling from the dashboard returns to the home page, where Disdici still leads to the
        // undo.
        phone.AssertShows("== DashboardHomePage", "Disdici");
        Assert.Equal("R", Dash.DayRecord(server, token, DateTime.Today));

        phone.Do("tap Disdici");
        phone.AssertShows("#lblCancToday \"cancellazione\"", "#imgCancToday cancellation.png");
        phone.Do("tap frameToday");
        Assert.Equal("P", Dash.DayRecord(server, token, DateTime.Today));

        using var own = new ServerFixture();   // stopped on the cancellation page, so the cancellation fails
        // This session runs against its own server, which is disposed after the page opens and
        // before the request is sent.
        using var offline = HostSession.SignIn(own, output, "100260", "Sempre2024!");
        offline.Do("tap Disdici");
        own.Dispose();
        // Do returns the reply text, which carries the alert.
        Assert.Contains("[alert] Operazione non riuscita: Errore generico", offline.Do("tap frameToday"));
    }

    [Fact]
    public void News_CarouselItemAndNewsTile_OpenTheDetail()
    {
        using var phone = HostSession.SignIn(server, output, "100250", "Consulta2024!");   // consultation mode: the News tile
        // Selecting the carousel item by its title opens the same detail page the news list opens.
        phone.Do("select Menu invernale");
        phone.AssertShows("== NewsDetailPage", "label #lblTitle \"Menu invernale\"", "label #lblText \"Dal prossimo mese entra in vigore il menu invernale.\"");
        phone.Do("back");
        phone.Do("tap News");
        phone.AssertShows("== NewsPage", "list #lstNews (2 rows)");
        phone.Do("select lstNews Nuove ricariche online");
        phone.AssertShows("== NewsDetailPage", "label #lblText \"Ora puoi ricaricare anche con PagoPA.\"");
    }

    /// <summary>The page the browser was opened on (it printed "[browser] URL -> 200"), as text.</summary>
    string Browsed(string reply, string page, string user, string pwd)
    {
        // The URL the app should open: the server's web page with the user's token.
        var url = $"{server.Url}web/{page}?token={ServerFixture.Token(user, pwd)}";
        // The session logs each page the browser opened with its status; this exact URL must
        // appear with 200.
        Assert.Contains($"[browser] {url} -> 200", reply);
        // Fetches the same page and replaces each tag with a space, so the checks run on plain
        // text.
        return Regex.Replace(server.Http.GetStringAsync(url).Result, "<[^>]+>", " ");
    }

    [Fact]
    public void ServiceBalancesAndPaymentNotices_OpenTheBrowserOnTheUsersOwnData()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        // The Saldo tile opens the Servizi page, whose balances are this user's.
        var services = Browsed(phone.Do("tap Saldo"), "Servizi", "100234", "Pasta2024!");
        Assert.Contains("Refezione: saldo € 27,50", services);
        Assert.Contains("Trasporto: saldo € 15,00", services);
        phone.Do("menu");
        phone.Do("tap Pagamenti");
        Browsed(phone.Do("tap Saldi servizi"), "Servizi", "100234", "Pasta2024!");
        Assert.Contains("Nessun avviso di pagamento da saldare", Browsed(phone.Do("tap Avvisi di pagamento da pagare"), "AvvisiPagamento", "100234", "Pasta2024!"));
        phone.AssertShows("== DashboardHomePage");
        phone.Do("menu");
        phone.Do("tap Lista utenti");
        // Selecting another user in Lista utenti switches the account, so the notices page is then
        // opened with user 100235's token.
        phone.Do("select ROSSI ANNA");
        phone.Do("menu");                                      // Pagamenti stays unfolded
        Assert.Contains("Fattura n. 502: € 45,60", Browsed(phone.Do("tap Avvisi di pagamento da pagare"), "AvvisiPagamento", "100235", "Mensa2024!"));
    }

    [Fact]
    public void VideoTutorials_FromTheMenu_AndFromTheCalendarHeader()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        phone.Do("menu");
        phone.Do("tap Video Tutorial");
        // Uri.EscapeDataString gives upper-case escapes such as %3A.
        var video = Uri.EscapeDataString($"{server.Url}video/1.mp4");   // the general video, played from the list
        phone.AssertShows("== TutorialPage", $"webview #webView {server.Url}web/Video?token={ServerFixture.Token("100234", "Pasta2024!")}",
            $"link \"Come usare l'app\" -> {server.Url}web/Player?urlVideo={video}");
        // Following the link moves the web view to the player with the escaped video URL.
        phone.Do("link Come usare l'app");
        phone.AssertShows($"(at {server.Url}web/Player?urlVideo={video})");
        phone.Do("back");
        phone.Do("tap Calendario");
        phone.Do("tap videos");
        // The calendar header's videos icon opens a dialog listing one video.
        phone.AssertShows("== dialogVideos", "collection #lvVideos (1 rows)", "Come disdire un pasto");
        phone.Do("select lvVideos 0");
        phone.AssertShows("== TutorialPage", $"web/Player?urlVideo=http%3a%2f%2f127.0.0.1%3a{server.Port}%2fvideo%2f2.mp4");
        phone.Do("back");
        // Back from the player returns to the calendar.
        phone.AssertShows("== CalendarPage");
    }

    [Fact]
    public void Support_OpensTheSupportSite_SavesAnAttachment_ClosesOnCloseChatbot()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        phone.Do("menu");
        phone.Do("tap Assistenza");
        // The support page names the signed-in user and lists that user's open ticket.
        var site = phone.AssertShows("== WebViewSupport", "Assistenza per Luca Rossi (utente 100234). Ticket aperti: 1", "Ticket 1: Ricarica non visibile nel saldo (Aperto)");
        Assert.Matches(@"webview #webViewMain \S+/_PlugIns/Support\?k=([A-Za-z0-9]|%[0-9a-fA-F]{2})+\r?\n", site);   // the Base64 value URL-escaped
        // Following the attachment link saves the file and hands it to the launcher, which reports
        // its size.
        Assert.Matches(@"\[launcher\] file .*ricevuta-ricarica\.pdf \(\d+ bytes\)", phone.Do("link Allegato del ticket 1"));
        phone.Do("link Chiudi");
        phone.AssertShows("== DashboardHomePage");

        using var own = new ServerFixture();   // stopped on the support page, so the attachment's download fails
        using var offline = HostSession.SignIn(own, output, "100234", "Pasta2024!");
        offline.Do("menu");
        offline.Do("tap Assistenza");
        // Disposing the server after the page has loaded makes the attachment download fail.
        own.Dispose();
        Assert.Contains("[alert] Attenzione: Impossibile aprire il file", offline.Do("link Allegato del ticket 1"));
    }

    [Fact]
    public void BlockedAppVersion_ShowsTheBlock_ButtonOpensTheStore()
    {
        using var phone = HostSession.SignIn(server, output, "100261", "Blocco2024!");
        // This user's app version is blocked: the notice names version 9 and offers the store
        // button.
        phone.AssertShows("label \"È disponibile la versione 9 dell'app: aggiornala per continuare a usare il servizio.\"", "button \"Vai all'applicazione\"");
        // The button opens the server's Android store page, which answers 200.
        Assert.Contains($"[browser] {server.Url}store/android -> 200", phone.Do("tap Vai all'applicazione"));
    }
}
