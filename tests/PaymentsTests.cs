// Tests of the payments area (issue 6): payments and invoices, statements, tax codes, operations history, profile,
// delegates, communications and merchants, each job through the app's pages in the headless host against the server.
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using Xunit.Abstractions;

namespace Tests;

[CollectionDefinition(nameof(PaymentsTests))]
public class PaymentsCollection : ICollectionFixture<ServerFixture> { }

/// <summary>
/// All tests here share one ServerFixture, so a test that changes data, such as the delegates test,
/// leaves that change visible to the tests run after it.
/// </summary>
[Collection(nameof(PaymentsTests))]
public class PaymentsTests(ServerFixture server, ITestOutputHelper output)
{
    /// <summary>
    /// Opens the side menu, then taps each entry in turn, so a section name has to come before the
    /// page under it.
    /// </summary>
    static void Menu(HostSession phone, params string[] entries)
    {
        phone.Do("menu");
        foreach (var e in entries) phone.Do("tap " + e);
    }

    [Fact]
    public void Prepaid_BalanceTopUpsNewestFirst_FilterByService_RechargeSite_RefreshEvenWhenItFails()
    {
        // A private fixture is used so that disposing it mid-test leaves the shared server running
        // for the rest of the collection.
        using var own = new ServerFixture();   // stopped before the last refresh, so that request fails
        using var phone = HostSession.SignIn(own, output, "100234", "Pasta2024!");
        Menu(phone, "Pagamenti", "Ricariche");
        var screen = phone.AssertShows("== PaymentsPage", "label #lblPrepaidAmount \"€ 27,50 Saldo Refezione\"",
            "items: Refezione | Trasporto | TUTTI", "list #lstRecharges (5 rows)");
        // Row lines start with '['. The third " | " field is the date as dd/MM/yyyy, and the
        // parsed list must equal its own descending sort, which means newest first.
        var dates = screen.Split('\n').Where(l => l.TrimStart().StartsWith('[')).Select(l => DateTime.ParseExact(l.Split(" | ")[2], "dd/MM/yyyy", null)).ToList();
        Assert.Equal(dates.OrderByDescending(d => d), dates);

        // Filtering by Trasporto must leave its 2 rows and no Refezione row. TUTTI must bring all
        // 5 back.
        phone.Do("select pickerFiltri Trasporto");
        screen = phone.AssertShows("list #lstRecharges (2 rows)");
        Assert.DoesNotContain("| Refezione |", screen);
        phone.Do("select pickerFiltri TUTTI");
        phone.AssertShows("list #lstRecharges (5 rows)");

        // The recharge site opens in the browser with the session token as a query parameter, and
        // the page must answer 200.
        Assert.Matches(@"\[browser\] http://127\.0\.0\.1:\d+/web/Ricarica\?token=[^&\s]+ -> 200", phone.Do("tap Ricarica ora"));

        // While the refresh runs, the button is swapped for a busy indicator. After the wait, the
        // button and the unchanged balance are back.
        phone.Do("tap btnRefresh");
        phone.AssertShows("busy #btnRefreshWorking");
        phone.Do("wait 1500");
        phone.AssertShows("imagebutton #btnRefresh", "€ 27,50 Saldo Refezione");
        // With the server gone the refresh fails, yet the button must still come back and the busy
        // indicator must not stay on screen.
        own.Dispose();
        phone.Do("tap btnRefresh");
        phone.Do("wait 1500");
        phone.AssertShows("imagebutton #btnRefresh");
        phone.AssertNotShows("busy #btnRefreshWorking");
    }

    [Fact]
    public void Postpaid_UnpaidAndPaidInvoices_Detail_PayOpensTheSiteWithTheInvoice()
    {
        // This account is postpaid, so the same menu entry opens the page titled Fatture. It shows
        // one unpaid invoice and two paid ones, 501 listed before 480.
        using var phone = HostSession.SignIn(server, output, "100235", "Mensa2024!");
        Menu(phone, "Pagamenti", "Ricariche");
        phone.AssertShows("== PaymentsPage \"Fatture\"", "list #lstUnpaid (1 rows)\n    [0] Fattura n° 502 |",
            "list #lstPaid (2 rows)\n    [0] Fattura n° 501 |", "[1] Fattura n° 480 |");

        phone.Do("select lstUnpaid 0");
        phone.AssertShows("== PaymentDetailPage", "#lblNumber \"Dettaglio fattura N° 502\"", "#lblAmount \"euro 45,60\"",
            "#lblIssueDate \"Data emissione:", "#lblExpireDate \"Data scadenza:", "list #lstDetails (3 rows)", "Refezione: 12 pasti x 3,80 = 45,60", "button #btnPay");
        // Paying appends &ID= with the invoice number to the recharge-site URL.
        Assert.Matches(@"\[browser\] http://127\.0\.0\.1:\d+/web/Ricarica\?token=[^&\s]+&ID=502 -> 200", phone.Do("tap btnPay"));

        phone.Do("back");
        phone.Do("select lstPaid 0");
        // A paid invoice shows its payment date and offers no pay button.
        phone.AssertShows("#lblNumber \"Dettaglio fattura N° 501\"", "Pagata il");
        phone.AssertNotShows("btnPay");
    }

    [Fact]
    public void AccountStatement_SchoolYearsInThePicker_GenerateOpensTheDocument()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        Menu(phone, "Pagamenti", "Estratto conto");
        // School years start in September. In October y is the current year, in March the previous
        // one, and the picker lists that year and the two before it.
        int y = DateTime.Today.Month >= 9 ? DateTime.Today.Year : DateTime.Today.Year - 1;
        phone.AssertShows("== EstrattoContoPage", $"items: {y}/{y + 1} | {y - 1}/{y} | {y - 2}/{y - 1}");

        // Index 1 is the previous school year, so the generated file is named after y-1 and y.
        phone.Do("select pickerFiltri 1");
        var reply = phone.Do("tap btnGenerate");
        Assert.Matches($@"\[browser\] http://127\.0\.0\.1:\d+/files/\w+/estratto_conto_{y - 1}_{y}\.pdf -> 200", reply);
    }

    [Fact]
    public void Statement730_TaxCodesShown_GenerateOpensTheDocument_NotEnabledShowsTheNotice()
    {
        using (var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!"))
        {
            Menu(phone, "Pagamenti", "Dichiarazione 730");
            phone.AssertShows("== DichiarazionePage", "#lblTitle \"Dichiarazione 730\"", "#CodiceFiscaleAlunno \"RSSLCU15A01F205X\"",
                "#CodiceFiscalePagante \"RSSMRA80A01F205Y\"", "button #btnGenerate \"Scarica Dichiarazione 730\"\n");
            // The file name holds a four-digit year and the user code.
            Assert.Matches(@"\[browser\] http://127\.0\.0\.1:\d+/files/\w+/730_\d{4}_100234\.pdf -> 200", phone.Do("tap btnGenerate"));
        }
        // On this account's city the 730 is not enabled. The codes still show, but the button is
        // disabled and no edit button appears.
        using (var phone = HostSession.SignIn(server, output, "200101", "Valle2024!", "Val"))
        {
            Menu(phone, "Pagamenti", "Dichiarazione 730");
            phone.AssertShows("#lbErrorInfo \"La dichiarazione 730 non è disponibile per questo comune\"", "#CodiceFiscaleAlunno \"BNCGRG15H01L219S\"",
                "button #btnGenerate \"Scarica Dichiarazione 730\" (disabled)");
            phone.AssertNotShows("btnEditCF");
        }
    }

    [Fact]
    public void WelfareStatement_DateRange_GenerateOpensTheDocumentForThatRange()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        Menu(phone, "Pagamenti", "Dichiarazione Welfare");
        phone.AssertShows("#lblTitle \"Dichiarazione Welfare\"", "datepicker #dateFrom", "datepicker #dateTo");
        // The range runs from one year ago to today. The dates are typed as yyyy-MM-dd but appear
        // as yyyyMMdd in the file name.
        DateTime from = DateTime.Today.AddYears(-1), to = DateTime.Today;
        phone.Do($"type dateFrom {from:yyyy-MM-dd}");
        phone.Do($"type dateTo {to:yyyy-MM-dd}");
        var reply = phone.Do("tap btnGenerate");
        // Group 1 captures the document URL. An empty value means the browser line did not match.
        var url = System.Text.RegularExpressions.Regex.Match(reply, $@"\[browser\] (http://\S+/welfare_{from:yyyyMMdd}_{to:yyyyMMdd}\.pdf) -> 200").Groups[1].Value;
        Assert.NotEmpty(url);
        // Latin1 maps every byte to one character, so the PDF's plain text can be searched without
        // decoding failing.
        var pdf = Encoding.Latin1.GetString(server.Http.GetByteArrayAsync(url).Result);
        Assert.Contains($"Dichiarazione welfare dal {from:dd/MM/yyyy} al {to:dd/MM/yyyy}", pdf);
    }

    [Fact]
    public void EditTaxCode_FormFromTheServer_ProvinceTowns_SaveShowsTheNewCode()
    {
        // This account's 730 form is filled from the server: name, code, birth date, sex, province
        // and town. The town picker lists the province's towns.
        using var phone = HostSession.SignIn(server, output, "100250", "Consulta2024!");
        Menu(phone, "Pagamenti", "Dichiarazione 730");
        phone.Do("tap btnEditCFAlunno");
        phone.AssertShows("== EditCFUtentePagante", "#entryNameCF \"Elena\"", "#entryUpdateCF \"NRELNE13F41F205M\"", "datepicker #entryDateBirthCF 2013-06-01",
            "selected=\"Femmina\"", "#entryProvinceCF \"\" selected=\"MI\"", "#entryCityCF \"\" selected=\"SESTO SAN GIOVANNI\" items: MILANO | SESTO SAN GIOVANNI | MONZA");

        phone.Do("type entryUpdateCF NRELNE13F42L219Y");
        phone.Do("type entryDateBirthCF 2013-06-02");
        // Changing the province reloads the town list.
        phone.Do("select entryProvinceCF TO");
        phone.AssertShows("items: TORINO | MONCALIERI | RIVOLI");
        phone.Do("select entryCityCF MONCALIERI");   // at the index the old town had
        Assert.Contains("[alert] Avviso: Dati aggiornati correttamente", phone.Do("tap btnUpdateCF"));
        phone.Do("answer Ok");
        phone.AssertShows("== DichiarazionePage", "#CodiceFiscaleAlunno \"NRELNE13F42L219Y\"");

        // The server must hold the new code, the date as yyyy-MM-dd, and the new province and
        // town.
        var held = JObject.Parse(server.Api("GetCFUtentePaganteDetail?tipo=utente&cf=NRELNE13F42L219Y", ServerFixture.Token("100250", "Consulta2024!")));
        Assert.Equal(("NRELNE13F42L219Y", "2013-06-02", "TO", "MONCALIERI"),
            ((string)held["CodiceFiscale"], (string)held["DataNascita"], (string)held["ProvinciaNascita"], (string)held["CittaNascita"]));

        using var own = new ServerFixture();   // stopped once the 730 page has its codes, so the requests after it fail
        using var offline = HostSession.SignIn(own, output, "100234", "Pasta2024!");
        Menu(offline, "Pagamenti", "Dichiarazione 730");
        offline.AssertShows("#CodiceFiscaleAlunno \"RSSLCU15A01F205X\"");
        own.Dispose();
        Assert.Contains("[alert] Attenzione: Errore generico", offline.Do("tap btnEditCFAlunno"));   // the form's detail did not load
        // Each failed load raises an alert that the next answer dismisses. The test only requires
        // that the app still lands on the welfare statement page.
        foreach (var c in new[] { "answer ok", "back", "answer ok", "back", "menu", "tap Dichiarazione Welfare", "answer ok", "tap btnEditCFPagante", "tap btnEditCFAlunno" })
            offline.Do(c);
        offline.AssertShows("== DichiarazionePage", "#lblTitle \"Dichiarazione Welfare\"");
    }

    [Fact]
    public void OperationsHistory_SchoolYearRecordsNewestFirst_ClosuresLeftOut()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        Menu(phone, "Storico operazioni");
        // The school year runs from 1 September to the day before the next 1 September:
        // AddYears(1).AddDays(-1) gives 31 August.
        var start = new DateTime(DateTime.Today.Month >= 9 ? DateTime.Today.Year : DateTime.Today.Year - 1, 9, 1);
        var records = JArray.Parse(server.Api($"GetMovimentiPresenze?dal={start:yyyy-MM-dd}&al={start.AddYears(1).AddDays(-1):yyyy-MM-dd}", ServerFixture.Token("100234", "Pasta2024!")));
        // The expected list drops records with TipoRecord N and sorts by insertion time, newest
        // first.
        var shown = records.Where(r => (string)r["TipoRecord"] != "N").OrderByDescending(r => (DateTime)r["DataInserimentoDate"]).ToList();
        // Without N records in the seed, the filter would go untested.
        Assert.True(shown.Count < records.Count, "the seed has closures (N)");

        // The first row begins with the day of GiornoDT and carries the full insertion timestamp.
        phone.AssertShows("== OperationsHistoryPage", $"list #lstOperationHistory ({shown.Count} rows)",
            $"[0] {(DateTime)shown[0]["GiornoDT"]:dd} |", $"| {(DateTime)shown[0]["DataInserimentoDate"]:dd/MM/yyyy HH:mm:ss}");
    }

    [Fact]
    public void Profile_UserDataAndChangePassword_HiddenForDigitalIdentity()
    {
        using (var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!"))
        {
            Menu(phone, "Profilo");
            phone.AssertShows("== ProfilePage", "#lblFullName \"ROSSI LUCA\"", "#lblSchool \"Primaria Manzoni\"", "#lblClass \"3A\"", "#lblUserCode \"100234\"",
                "#labelDay1 \"LU\"", "#lblTutorFullName \"ROSSI MARIO\"", "#lblTutorMail \"mario.rossi@example.org\"");
            phone.Do("tap Cambia Password");
            phone.AssertShows("== ChangePasswordPage", "entry #eOldPassword");
        }
        // A session that is not signed in goes through setup, picks a city, signs in with a
        // digital identity and picks the first user. The profile then must lack the
        // change-password button.
        using (var phone = new HostSession(server, output))
        {
            foreach (var c in new[] { "tap Salva e Continua", "tap Accedi", "type eCity Bor", "select lstCities 0", "tap btnSpid", "select lstMySpidInfo 0", "select lstUsers 0" })
                phone.Do(c);
            Menu(phone, "Profilo");
            phone.AssertShows("== ProfilePage", "#lblFullName \"ROSSI LUCA\"");
            phone.AssertNotShows("btnChangePassword");
        }
    }

    [Fact]
    public void Delegates_AddWithLinkedUsers_Edit_Delete()
    {
        const string payerList = "GetDelegatiAccesso";
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        Menu(phone, "Delegati Accessi");
        phone.AssertShows("== DelegatesPage", "list #lstDelegates (1 rows)\n    [0] img:profilo.png | Carla Rossi | RSSCRL55A41F205B");
        phone.Do("back");   // opened again: only the page shown reacts to a row's buttons
        Menu(phone, "Delegati Accessi");

        phone.Do("tap btnAddDelegate");
        // A new delegate starts with every user of the payer listed and ticked.
        phone.AssertShows("#title \"Nuovo Delegato\"", "checkbox [x]\n  label \"100234 - ROSSI LUCA\"\n  checkbox [x]\n  label \"100235 - ROSSI ANNA\"");
        foreach (var c in new[] { "type entryName Paola", "type entryLastName Bruni", "type entryCF BRNPLA70A41F205K", "type entryDateBirth 1970-01-02",
                     "select entrySex Femmina", "select entryProvince MI", "select entryCity MONZA" })
            phone.Do(c);
        Assert.Contains("[alert] Avviso: Delegato Paola Bruni aggiunto", phone.Do("tap btnUpdateDelegate"));
        phone.Do("answer Ok");
        phone.AssertShows("== DelegatesPage", "[1] img:profilo.png | Paola Bruni | BRNPLA70A41F205K");
        // Single requires exactly one delegate with that name on the server.
        var added = JArray.Parse(server.Api(payerList, ServerFixture.Token("100234", "Pasta2024!"))).Single(d => (string)d["Nome"] == "Paola");
        var detail = JObject.Parse(server.Api("GetDetailDelegatoAccesso/" + added["Id"], ServerFixture.Token("100234", "Pasta2024!")));
        // The server keeps the date as yyyy-MM-dd, the chosen town, and both ticked users in list
        // order.
        Assert.Equal(("1970-01-02", "MONZA", "100234,100235"), ((string)detail["DataNascita"], (string)detail["CittaNascita"],
            string.Join(",", detail["UtentiAssociatiADelegato"].Select(u => (string)u["IdUtente"]))));

        Assert.Single(System.Text.RegularExpressions.Regex.Matches(phone.Do("tap edit"), "delegatoAccesso_update"));   // the first row's edit button: Carla
        // The editor is filled from the server: date, town, and only the first user ticked.
        phone.AssertShows("#title \"Modifica Delegato\"", "#entryName \"Carla\"", "datepicker #entryDateBirth 1955-01-01", "selected=\"MILANO\"",
            "checkbox [x]\n  label \"100234 - ROSSI LUCA\"\n  checkbox [ ]\n  label \"100235 - ROSSI ANNA\"");
        foreach (var c in new[] { "type entryDateBirth 1955-02-03", "select entryProvince TO", "select entryCity TORINO" })   // TORINO: MILANO's index
            phone.Do(c);
        Assert.Contains("[alert] Avviso: Delegato Carla Rossi aggiornato", phone.Do("tap btnUpdateDelegate"));
        phone.Do("answer Ok");
        var carla = JArray.Parse(server.Api(payerList, ServerFixture.Token("100234", "Pasta2024!"))).Single(d => (string)d["Nome"] == "Carla");
        // The saved delegate must carry the new date and town.
        Assert.Equal(("1955-02-03", "TORINO"), ((string)carla["DataNascita"], (string)carla["CittaNascita"]));

        Assert.Single(System.Text.RegularExpressions.Regex.Matches(phone.Do("tap cestino"), "delegatoAccesso_elimina"));   // the first row's delete button: Carla
        phone.AssertShows("dialog [alert] Attenzione: Desidere eliminare Carla Rossi come delegato? (Elimina | No)");
        Assert.Contains("[alert] Avviso: Delegato Carla Rossi eliminato", phone.Send("answer Elimina"));
        phone.Do("answer Ok");
        // After the delete only the added delegate is left, and the server list no longer holds
        // the removed name.
        phone.AssertShows("list #lstDelegates (1 rows)\n    [0] img:profilo.png | Paola Bruni");
        Assert.DoesNotContain("Carla", server.Api(payerList, ServerFixture.Token("100234", "Pasta2024!")));

        Menu(phone, "Lista utenti", "Aggiungi utente");   // another payer's user: her reload keeps her own token
        // Signing in as a user of another payer adds that user to the list, and selecting the user
        // makes the later pages act for that user.
        foreach (var c in new[] { "type eUsername 100250", "type ePassword Consulta2024!", "tap btnLogin", "select Elena Neri" })
            phone.Do(c);
        Menu(phone, "Delegati Accessi");
        // That user starts with no delegates. Adding and then deleting one must leave the list
        // empty again.
        phone.AssertShows("list #lstDelegates (0 rows)");
        foreach (var c in new[] { "tap btnAddDelegate", "type entryName Ugo", "type entryLastName Neri", "type entryCF NREUGO60A01F205X", "type entryDateBirth 1960-01-01",
                     "select entrySex Maschio", "select entryProvince MI", "select entryCity MILANO", "tap btnUpdateDelegate", "answer Ok", "tap cestino", "answer Elimina", "answer Ok" })
            phone.Do(c);
        phone.AssertShows("list #lstDelegates (0 rows)");

        using var own = new ServerFixture();   // stopped on the delegates page, so the editor's requests fail
        using var offline = HostSession.SignIn(own, output, "100234", "Pasta2024!");
        Menu(offline, "Delegati Accessi");
        offline.AssertShows("Carla Rossi");
        own.Dispose();
        // Every request from the editor fails and each alert is dismissed. The edit form must
        // still be the page shown at the end.
        foreach (var c in new[] { "tap btnAddDelegate", "answer ok", "tap btnUpdateDelegate", "back", "tap edit", "answer ok", "answer ok", "tap btnUpdateDelegate" })
            offline.Do(c);
        offline.AssertShows("#title \"Modifica Delegato\"");
    }

    [Fact]
    public void Delegates_ViewOnlyWhenAddingIsNotAllowed()
    {
        // This account's city does not allow adding delegates, so each row offers only an info
        // icon and the page has no add button.
        using var phone = HostSession.SignIn(server, output, "200101", "Valle2024!", "Val");
        Menu(phone, "Delegati Accessi");
        var screen = phone.AssertShows("[0] img:profilo.png | Piero Bianchi | BNCPRI58C01L219K | [img:icon_about.png]");
        Assert.DoesNotContain("btnAddDelegate", screen);
        phone.Do("tap icon_about");
        // The info icon opens the delegate read-only: fields disabled, values filled and no save
        // button.
        phone.AssertShows("#entryName \"Piero\" placeholder=\"\" (disabled)", "datepicker #entryDateBirth 1958-03-01 (disabled)", "selected=\"TORINO\"",
            "checkbox [x]\n  label \"200101 - BIANCHI GIORGIO\"");
        phone.AssertNotShows("btnUpdateDelegate");
    }

    [Fact]
    public void Communications_ListAndDetailDecoded()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        Menu(phone, "Comunicazioni");
        phone.AssertShows("== CommunicationsPage", "list #lstCommunications (2 rows)", "[0] img:comunicazioni.png | Sciopero del personale |");
        phone.Do("select lstCommunications 0");
        // The detail text must show accented letters and angle brackets as plain characters.
        phone.AssertShows("== CommunicationDetailPage", "label #lblTitle \"Sciopero del personale\"", "#lblText \"Il servizio è sospeso per sciopero <venerdì>.\"");
    }

    [Fact]
    public void Merchants_DetailWithMapAndNavigation_OrTheNoMapPanel()
    {
        using var phone = HostSession.SignIn(server, output, "100234", "Pasta2024!");
        Menu(phone, "Pagamenti", "Esercenti");
        phone.AssertShows("== MerchantsPage", "list #lstMerchants (2 rows)");
        // Rows are picked by their text. The merchant with coordinates shows a pinned map, and
        // Naviga hands those coordinates to the map app.
        phone.Do("select lstMerchants Tabaccheria");
        phone.AssertShows("== MerchantDetailPage", "map #mainMap pins: Tabaccheria Centrale (45.4641", "#lblAddressDescOne \"Via Roma 3, Borgo Verde\"");
        Assert.Contains("[map] 45.4641", phone.Do("tap Naviga"));
        phone.Do("back");
        phone.Do("select lstMerchants Cartoleria");
        // A merchant without a map shows the no-map panel instead, with neither the map nor the
        // open-in-map button.
        phone.AssertShows("Mappa non disponibile", "#lblDescription \"Cartoleria Verde\"");
        phone.AssertNotShows("map #mainMap", "btnOpenInMap");
    }
}
