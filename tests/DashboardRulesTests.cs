// Tests of the rules the dashboard jobs rest on (issue 5): the date helpers, the dashboard tiles and side-menu entries
// per config, the calendar's merge of presence records into day statuses and the cancellation page's choice of actions.
using com.albedex.velmevex;
using Xunit;
using Xunit.Abstractions;

namespace Tests;

/// <summary>
/// Every class in this collection shares one ServerFixture, which xUnit creates before the first of
/// its tests and disposes after the last; tests in one collection do not run in parallel with each
/// other.
/// </summary>
[CollectionDefinition(nameof(DashboardRulesTests))]
public class DashboardRulesCollection : ICollectionFixture<ServerFixture> { }

[Collection(nameof(DashboardRulesTests))]
public class DashboardRulesTests(ServerFixture server, ITestOutputHelper output)
{
    /// <summary>
    /// Parses with the invariant culture, so "2026-12-16 10:30" reads the same on any machine; a
    /// date with no time gives midnight.
    /// </summary>
    static DateTime D(string s) => DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Wednesday 2026-12-16 10:30 goes back to Monday 14 and forward to Monday 21 at midnight, so
    /// the time of day is dropped; when the date already is the weekday, both give that same date;
    /// the last row crosses from 2027 back into 2026.
    /// </summary>
    [Theory]
    [InlineData("2026-12-16 10:30", DayOfWeek.Monday, "2026-12-14", "2026-12-21")]
    [InlineData("2026-12-16", DayOfWeek.Wednesday, "2026-12-16", "2026-12-16")]
    [InlineData("2026-12-16", DayOfWeek.Sunday, "2026-12-13", "2026-12-20")]
    [InlineData("2027-01-01", DayOfWeek.Monday, "2026-12-28", "2027-01-04")]
    public void Dates_BackToAndForwardTo_AWeekday(string date, DayOfWeek day, string back, string forward)
    {
        Assert.Equal(D(back), DateUtilities.BackTo(day, D(date)));
        Assert.Equal(D(forward), DateUtilities.ForwardTo(day, D(date)));
    }

    /// <summary>
    /// The school year runs 1 September to 31 August: 10 February 2024 lies in the 2023–2024 year
    /// and its month ends on the leap day, 31 August at 23:00 still closes its year, and 1
    /// September opens the next.
    /// </summary>
    [Theory]
    [InlineData("2024-02-10", "2024-02-29", "2023-09-01", "2024-08-31")]
    [InlineData("2026-08-31 23:00", "2026-08-31", "2025-09-01", "2026-08-31")]
    [InlineData("2026-09-01", "2026-09-30", "2026-09-01", "2027-08-31")]
    public void Dates_LastDayOfMonth_AndSchoolYearFromSeptember(string date, string lastInMonth, string yearStart, string yearEnd)
    {
        Assert.Equal(D(lastInMonth), DateUtilities.LastDateInMonth(D(date)));
        Assert.Equal(D(yearStart), DateUtilities.GetStartDateScholarYear(D(date)));
        Assert.Equal(D(yearEnd), DateUtilities.GetLastDateScholarYear(D(date)));
    }

    [Theory]
    [InlineData("100235", "Mensa2024!", "tappable \"€ 45,60 | Importo fatture da pagare\"", "Saldo\"")]       // postpaid: unpaid invoices
    [InlineData("100250", "Consulta2024!", "tappable \"img:news2.png | News\"", "Disdici")]                   // consultation: News, no Disdici
    [InlineData("100251", "Sospeso2024!", "shape ●#EA9999\n  label \"Utente non attivo\"", "●#90EE90")]       // inactive: red state
    public void Home_TilesAndStateFollowTheConfig(string user, string pwd, string shown, string notShown)
    {
        using var phone = HostSession.SignIn(server, output, user, pwd);
        phone.AssertShows(shown);
        phone.AssertNotShows(notShown);
    }

    [Fact]
    public void SideMenu_EntriesFollowTheCitysConfig()
    {
        // Valle Chiara: no support site, no PagoPA, no welfare, no enrolment
        using var phone = HostSession.SignIn(server, output, "200101", "Valle2024!", "Val");
        // Opens the side menu; Pagamenti is unfolded next so that its sub-entries, such as Saldi
        // servizi, are on screen to be checked.
        phone.Do("menu");
        phone.Do("tap Pagamenti");
        phone.AssertShows("| Saldi servizi |", "| Dichiarazione 730 |", "| Video Tutorial |", "| Logout |");
        // The absent entries are checked with Pagamenti unfolded, so a payment sub-entry cannot
        // pass merely by being folded away.
        phone.AssertNotShows("Assistenza", "Avvisi di pagamento", "Dichiarazione Welfare", "Iscrizioni");
    }

    [Fact]
    public void Calendar_PaintsEachRecordType_AndTheDayOffersTheActionsItsRecordAllows()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        // A token for the same user, for posting records straight to the server's API.
        var token = ServerFixture.Token("100234", "Pasta2024!");
        // Taps a day, expects the CancellationPage with each given image as "image #id file", then
        // taps ANNULLA so the next call starts again from the calendar.
        void Offers(int day, params string[] images)
        {
            phone.Do("tap " + day);
            phone.AssertShows(images.Select(i => "image #" + i).Prepend("== CancellationPage").ToArray());
            phone.Do("tap ANNULLA");
        }
        phone.Do("tap Calendario");

        // beyond the server's records: a weekday with no record, no dot, and the actions of a present day
        phone.Do("tap btnNextMonth");
        phone.Do("tap btnNextMonth");
        var cells = Dash.Cells(phone.Show());
        // Columns 0 to 4 of each grid row are Monday to Friday; only cells after the month's day 1
        // count, which skips the previous month's padding, so this is the first weekday after the
        // 1st.
        int free = cells.Where((c, i) => i % 7 < 5 && i > cells.FindIndex(x => x.Day == 1)).First().Day;
        Assert.Equal("", Dash.Dot(phone.Show(), free));
        // A day without a record offers the same actions as a present day.
        Offers(free, "imgCancToday calendar.png", "imgActivate activate_disable.png", "imgDeactivate deactivate.png");

        // next month: a present day, a cancelled day, a white meal, a suspension (it runs on over the following days)
        phone.Do("tap btnPrevMonth");
        // At least five green days up to 22 are needed, since five are checked below; days[0] is
        // left present.
        var days = Dash.GreenDays(phone.Show());
        var month = DateTime.Today.AddMonths(1);
        // Posts causale d, b and s for days[1], days[2] and days[3]; each post must answer true.
        foreach (var (i, causale) in new[] { (1, "d"), (2, "b"), (3, "s") })
            Assert.Contains("true", server.Api("PostDisdetta", token,
                new() { ["Giorno"] = $"{month:yyyy/MM}/{days[i]:00}", ["Causale"] = causale, ["Servizio"] = "1" }));
        // Leaving the month and coming back draws it again, so the screen shows the records just
        // posted.
        phone.Do("tap btnPrevMonth");
        phone.Do("tap btnNextMonth");
        var screen = phone.Show();
        // The expected dots are green for the present day, then orange for d, violet for b, red
        // for s, and red again for days[4], where the suspension runs on.
        Assert.Equal(new[] { Dash.Green, Dash.Orange, Dash.Violet, Dash.Red, Dash.Red }, days.Take(5).Select(d => Dash.Dot(screen, d)));
        Offers(days[0], "imgCancToday calendar.png", "imgWhite white.png", "imgActivate activate_disable.png", "imgDeactivate deactivate.png");
        // A cancelled day and a white-meal day offer the same images: the undo (cancellation.png),
        // with white meal and deactivation disabled.
        Offers(days[1], "imgCancToday cancellation.png", "imgWhite white_disable.png", "imgActivate activate_disable.png", "imgDeactivate deactivate_disable.png");
        Offers(days[2], "imgCancToday cancellation.png", "imgWhite white_disable.png", "imgActivate activate_disable.png", "imgDeactivate deactivate_disable.png");
        // On a suspended day only activation is enabled; days[3] is not opened.
        Offers(days[4], "imgCancToday cancellation_disable.png", "imgWhite white_disable.png", "imgActivate activate.png", "imgDeactivate deactivate_disable.png");
    }

    [Fact]
    public void Calendar_ConsultationMode_IsReadOnly_WithTheLegendReduced()
    {
        using var phone = HostSession.SignIn(server, output, "100250", "Consulta2024!");
        phone.Do("tap Calendario");
        var screen = phone.AssertShows("label \"Presente\"");
        Assert.DoesNotContain("label \"Disdetta\"", screen);
        Assert.DoesNotContain("label \"Chiuso\"", screen);
        phone.Do("tap btnNextMonth");
        // In consultation mode a present day opens nothing: the calendar stays on screen.
        phone.Do("tap " + Dash.GreenDays(phone.Show())[0]);
        phone.AssertShows("== CalendarPage");
    }

    [Fact]
    public void Cancellation_InactiveUser_SeesTheNoticeAndNoAction()
    {
        using var phone = HostSession.SignIn(server, output, "100251", "Sospeso2024!");
        phone.Do("tap Calendario");
        phone.Do("tap btnNextMonth");
        int n = Dash.GreenDays(phone.Show())[0];
        phone.Do("tap " + n);
        phone.AssertShows("label #lbErrorInfo \"Utente non attivo: tutte le opzioni sono disabilitate\"", "image #imgCancToday cancellation_disable.png",
            "image #imgWhite white_disable.png", "image #imgDeactivate deactivate_disable.png");
        // Tapping the disabled frames leaves the page in place and, as the server check below
        // shows, the day still present.
        phone.Do("tap frameToday");
        phone.Do("tap frameDeactivate");
        phone.AssertShows("== CancellationPage");
        var month = DateTime.Today.AddMonths(1);
        Assert.Equal("P", Dash.DayRecord(server, ServerFixture.Token("100251", "Sospeso2024!"), new DateTime(month.Year, month.Month, n)));
    }
}
