// Sign-in and account jobs (issue 4), each through the app's own pages in the headless host against the replacement server.
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;
using SQLite;
using Xunit;
using Xunit.Abstractions;

namespace Tests;

/// <summary>
/// All classes in this collection share one ServerFixture. Tests that need untouched server data
/// start their own.
/// </summary>
[CollectionDefinition(nameof(LoginTests))]
public class LoginCollection : ICollectionFixture<ServerFixture> { }

[Collection(nameof(LoginTests))]
public class LoginTests(ServerFixture server, ITestOutputHelper output)
{
    /// <summary>
    /// City defaults to 1001, the code listed for the town Town() picks.
    /// </summary>
    static string Token(string user, string pwd, string city = "1001") => ServerFixture.Token(user, pwd, city);

    static JObject Api(ServerFixture on, string path, string token, Dictionary<string, string> form = null) =>
        JObject.Parse(on.Api(path, token, form));

    /// <summary>
    /// This goes through the API, not the pages. The success assertion stops the test before a
    /// later step relies on a change that did not happen.
    /// </summary>
    static void ChangePassword(ServerFixture on, string user, string from, string to) =>
        Assert.True((bool)Api(on, "ChangePassword", Token(user, from), new() { ["OldPassword"] = from, ["NewPassword"] = to, ["NewPassword2"] = to })["Successful"]);

    /// <summary>How many requests the server logged containing the text, waiting a little for at least atLeast of them (the log trails the answers).</summary>
    int Requests(string what, int atLeast = 0)
    {
        int n = 0;
        // This polls at most 30 times, 100 ms apart (about 3 s), then returns the count it has.
        // With atLeast 0 it reads once without waiting.
        for (int i = 0; i < 30 && (n = server.Log.Split('\n').Count(l => l.Contains(what))) < atLeast; i++) Thread.Sleep(100);
        return n;
    }

    /// <summary>A new phone: consent saved, "Accedi", the town searched and picked.</summary>
    HostSession Town(string town = "Bor", HostSession phone = null, ServerFixture on = null)
    {
        // A session is created only when none is passed, so callers can supply one with their own
        // data directory or server.
        phone ??= new HostSession(on ?? server, output);
        phone.Do("tap Salva e Continua");
        phone.Do("tap Accedi");
        phone.Do("type eCity " + town);
        phone.Do("select lstCities 0");
        return phone;
    }

    HostSession Login(string user, string pwd, string town = "Bor", HostSession phone = null, ServerFixture on = null)
    {
        phone = Town(town, phone, on);
        phone.Do("type eUsername " + user);
        phone.Do("type ePassword " + pwd);
        phone.Do("tap Login");
        return phone;
    }

    [Fact]
    public void MunicipalitySearch_ThenLoginWithCodeAndPassword()
    {
        using var phone = new HostSession(server, output);
        phone.Do("tap Salva e Continua");
        phone.Do("tap Accedi");
        phone.Do("type eCity Bor");
        phone.AssertShows("[0] Borgo Verde | 1001");
        // This waits until the search is in the server log, so the zero count below is not read
        // before the log catches up.
        Requests("GetElencoComuni?src=Bor", 1);
        phone.Do("type eCity Borg");                           // more letters: filtered locally
        phone.AssertShows("[0] Borgo Verde | 1001");
        phone.Do("type eCity Borx");
        phone.AssertShows("Non è stato trovato alcun comune.");
        // Only "Bor" was fetched; adding letters to that prefix must not cause new requests.
        Assert.Equal(0, Requests("src=Borg") + Requests("src=Borx"));
        phone.Do("type eCity Bo");                             // fewer: the list is cleared
        phone.AssertShows("Esegui la ricerca del comune a cui ti vuoi collegare");
        // Typing with no text empties the field, and Cerca on empty text leaves the hint in place.
        phone.Do("type eCity");
        phone.Do("tap Cerca");
        phone.AssertShows("Esegui la ricerca del comune a cui ti vuoi collegare");

        phone.Do("type eCity Bor");
        phone.Do("select lstCities 0");
        phone.AssertShows("label #lblNomeComune \"Borgo Verde\"", "button #btnSpid \"Entra con SPID\"", "button #btnCIE", "button #btnNuovaIscrizione");

        // The count is taken first, so the comparison ignores logins made earlier on the shared
        // server.
        var logins = Requests("GetUserConfig");
        phone.Do("tap Login");                                 // empty fields: nothing is sent
        Assert.Equal(logins, Requests("GetUserConfig"));
        phone.Do("type eUsername 100234");
        phone.Do("type ePassword Sbagliata1!");
        Assert.Contains("[alert] Attenzione: Login non riuscito", phone.Do("tap Login"));
        phone.Do("answer OK");
        phone.Do("type ePassword Pasta2024!");
        phone.Do("tap Login");
        phone.AssertShows("== DashboardHomePage", "Luca Rossi");
    }

    [Fact]
    public void Spid_ProviderListTapSignsIn_ProviderErrorShowsItsMessage()
    {
        using var phone = Town();
        phone.Do("tap btnSpid");
        phone.AssertShows("list #lstMySpidInfo (2 rows)");             // "Identità Rifiuta" comes without an image
        phone.Do("tap Identità Rifiuta");                      // the row's button, as a finger on the phone
        phone.AssertShows("[alert] ATTENZIONE: Autenticazione negata dal gestore delle credenziali");
        phone.Do("answer OK");
        var reply = phone.Do("tap Identità Demo");
        Assert.Contains("[web] cancelled by the app", reply);  // velmevexv5://<token> is not loaded
        phone.AssertShows("== ChoiceOfAssociatedSpidUsers", "ROSSI LUCA | 100234", "ROSSI ANNA | 100235");
    }

    [Fact]
    public void Cie_NoReaderAlert_WrongPinError_RightPinSignsIn()
    {
        // "--no-nfc" starts the host without an NFC reader; null leaves the data directory to the
        // session's own choice.
        using (var noNfc = Town(phone: new HostSession(server, output, null, "--no-nfc")))
        {
            noNfc.Do("tap btnCIE");
            noNfc.AssertShows("[alert] Attenzione: Il tuo dispositivo non è compatibile con l'accesso CIE");
            noNfc.Do("answer Ok");
            noNfc.Do("tap btnIscrivitiConCIE");                // the CIE enrolment is refused too: a sign-in afterwards is a sign-in
            noNfc.Do("answer Ok");
            noNfc.Do("tap btnSpid");
            noNfc.Do("tap Identità Demo");
            noNfc.AssertShows("== ChoiceOfAssociatedSpidUsers", "ROSSI LUCA | 100234");
        }
        using var phone = Town();
        phone.Do("tap btnCIE");
        phone.AssertShows("== CIEPinRequest", "entry #CIEPin");
        phone.Do("type CIEPin 11111111");
        phone.AssertShows("== CIEWebPage", "[alert] Errore: PIN della CIE errato");
        phone.Do("answer Ok");
        phone.Do("tap Chiudi");
        // A seven-digit PIN is typed first; only the eight-digit one is expected to reach the
        // linked users list.
        phone.Do("type CIEPin 2468135");
        phone.Do("type CIEPin 24681357");
        phone.AssertShows("== ChoiceOfAssociatedSpidUsers", "NERI ELENA | 100250", "NERI TOMMASO | 100251");
    }

    [Fact]
    public void LinkedUsers_PickOneOpensItsDashboard_SingleOpensDirectly_EsciLogsOut()
    {
        using (var laura = Town("Val"))                        // MyID: one provider, one linked user
        {
            // With a single provider, btnSpid goes straight to it, and the returned link is
            // handled without being loaded.
            Assert.Contains("[web] cancelled by the app", laura.Do("tap btnSpid"));
            laura.AssertShows("== DashboardHomePage", "Giorgio Bianchi");
        }
        using (var mario = Town())
        {
            mario.Do("tap btnSpid");
            mario.Do("tap Identità Demo");
            mario.Do("select ROSSI ANNA");
            mario.AssertShows("== DashboardHomePage", "Anna Rossi");
        }
        using var phone = Town();
        phone.Do("tap btnSpid");
        phone.Do("tap Identità Demo");
        // Answering No keeps the user on the linked-users list; only Sì returns to the login page.
        phone.Do("tap Esci");
        phone.Do("answer No");
        phone.AssertShows("== ChoiceOfAssociatedSpidUsers");
        phone.Do("tap Esci");
        phone.Do("answer Sì");
        phone.AssertShows("== LoginPage", "entry #eCity");
    }

    [Fact]
    public void ChangePassword_ForcedWhenExpired_ThenFromProfile()
    {
        using var phone = Login("100240", "Scaduta2023!");     // Marco: expired
        phone.AssertShows("== ChangePasswordPage", "Cambio password Marco Verdi", "entry #eOldPassword \"Scaduta2023!\"",
            "label #lblRequirements \"La password deve contenere da 8 a 16 caratteri");
        phone.Do("type eNewPasword Nuova2025!");
        // The mismatched repeat is checked before the old password is ever sent.
        phone.Do("type eNewPasswordRepeat Nuova2025?");
        Assert.Contains("La password di conferma non coincide", phone.Do("tap btnChangePassword"));
        phone.Do("answer Ok");
        phone.Do("type eNewPasswordRepeat Nuova2025!");
        phone.Do("type eOldPassword Sbagliata1!");
        Assert.Contains("[alert] Attenzione: La password attuale non è corretta", phone.Do("tap btnChangePassword"));
        phone.Do("answer OK");
        phone.Do("type eOldPassword Scaduta2023!");
        Assert.Contains("Password modificata correttamente", phone.Do("tap btnChangePassword"));
        phone.Do("answer OK");
        phone.AssertShows("== DashboardHomePage");

        phone.Do("menu");
        phone.Do("tap Profilo");
        phone.Do("tap Cambia Password");
        phone.Do("type eOldPassword Nuova2025!");
        phone.Do("type eNewPasword Terza2025!");
        phone.Do("type eNewPasswordRepeat Terza2025!");
        phone.Do("tap btnChangePassword");
        phone.Do("answer OK");
        phone.AssertShows("== ProfilePage");
        // The server, not the page, confirms that the new password works and the previous one no
        // longer does.
        Assert.True((bool)Api(server, "GetUserConfig", Token("100240", "Terza2025!"))["Successful"]);
        Assert.False((bool)Api(server, "GetUserConfig", Token("100240", "Nuova2025!"))["Successful"]);
    }

    [Fact]
    public void ResetPassword_FromStartPanel_AndFromLoginPanel()
    {
        using (var phone = new HostSession(server, output))
        {
            phone.Do("tap Salva e Continua");
            phone.Do("tap lblResetPassword");
            phone.Do("type eCity Bor");
            phone.Do("select lstCities 0");
            phone.Do("type eUsername 100234");
            phone.Do("type eEmail altro@example.org");
            Assert.Contains("[alert] Attenzione: L'indirizzo e-mail non corrisponde", phone.Do("tap btnResetPassword"));
            phone.Do("answer OK");
            phone.Do("type eEmail mario.rossi@example.org");
            Assert.Contains("[alert] Operazione riuscita: Ti abbiamo inviato le istruzioni", phone.Do("tap btnResetPassword"));
            phone.Do("answer OK");
            phone.AssertShows("== LoginPage");
        }
        using var again = Town();
        again.Do("tap lblResetPassword2");
        again.AssertShows("== ResetPasswordPage", "label #lblNomeComune \"Borgo Verde\"");
        again.Do("type eUsername 100241");
        again.Do("type eEmail giulia.verdi@example.org");
        Assert.Contains("giulia.verdi@example.org", again.Do("tap btnResetPassword"));
    }

    [Fact]
    public void EnrolmentFromLoginPage_Credentials_Spid_Cie()
    {
        using var phone = Town();
        phone.Do("tap btnNuovaIscrizione");
        phone.AssertShows("== IscrizioniWebView", "/iscrizioni/nuova", "Compila il modulo di iscrizione");
        phone.Do("tap Chiudi");

        // The portal gets the identity's token through its LoginWithSaml script; the velmevexv5://<saml> link is not loaded.
        void HandsOver(string reply, string identity)
        {
            var saml = System.Text.RegularExpressions.Regex.Match(reply, @"\[web\] -> velmevexv5://(saml\w+)").Groups[1].Value;
            Assert.Contains($"[web] js LoginWithSaml('{saml}');", reply);
            // The portal accepts that same value over HTTP and greets the identity it belongs to.
            Assert.Contains("Benvenuto " + identity, server.Http.GetStringAsync("iscrizioni/LoginWithSaml?saml=" + saml).Result);
            phone.AssertShows("== IscrizioneConIdentitaDigitaleWebView", "webview #webMain " + server.Url + "iscrizioni/identita");
        }
        phone.Do("tap btnIscrivitiConSpid");
        phone.AssertShows("== IscrizioneListaSpidProviders");
        HandsOver(phone.Do("select lstMySpidInfo 0"), "Mario Rossi");   // demoid
        phone.Do("tap Chiudi");

        phone.Do("tap btnIscrivitiConCIE");
        HandsOver(phone.Do("type CIEPin 24681357"), "Paolo Neri");
    }

    [Fact]
    public void EnrolmentFromDashboard_RenewAndNewInternal_RefusedShowsMessage()
    {
        using (var luca = Login("100234", "Pasta2024!"))
        {
            luca.Do("menu");
            luca.Do("tap Iscrizioni");
            luca.Do("tap Rinnova Iscrizione");
            luca.AssertShows("== IscrizioniWebView", "Rinnovo iscrizioni", "Utente: Luca Rossi (utente 100234");
            luca.Do("tap Chiudi");
            luca.Do("tap Nuova Iscrizione");
            luca.AssertShows("== IscrizioniWebView", "Nuova iscrizione interna", "Utente: Luca Rossi");
        }
        using var tommaso = Login("100251", "Sospeso2024!");
        tommaso.Do("menu");
        tommaso.Do("tap Iscrizioni");
        Assert.Contains("[alert] Attenzione: Non è possibile presentare una nuova iscrizione", tommaso.Do("tap Nuova Iscrizione"));
    }

    [Fact]
    public void UsersList_AddUser_SwitchUser_BadCredentialsOpenAddUser()
    {
        using var phone = Login("100234", "Pasta2024!");
        phone.Do("menu");
        phone.Do("tap Lista utenti");
        phone.AssertShows("== UsersPage", "ROSSI LUCA | 100234", "ROSSI ANNA | 100235");
        phone.Do("tap Aggiungi utente");
        phone.Do("type eUsername 100250");
        phone.Do("type ePassword Consulta2024!");
        phone.Do("tap btnLogin");
        phone.AssertShows("== UsersPage", "Elena Neri | 100250");
        phone.Do("select ROSSI ANNA");
        phone.AssertShows("== DashboardHomePage", "Anna Rossi");

        // The password changes on the server without the app knowing. The finally block restores
        // it so later tests can still sign in as 100250.
        ChangePassword(server, "100250", "Consulta2024!", "Consulta2025!");   // Elena's saved login no longer valid
        try
        {
            phone.Do("menu");
            phone.Do("tap Lista utenti");
            phone.Do("select Elena Neri");
            phone.AssertShows("[alert] Attenzione: Codice utente o password non corretti");
            phone.Do("answer OK");
            phone.AssertShows("== AddUserPage", "entry #eUsername");
            // The first back leaves AddUserPage and the second leaves UsersPage.
            phone.Do("back");
            phone.Do("back");                                  // Anna's session goes on
            phone.AssertShows("== DashboardHomePage", "Anna Rossi");
        }
        finally { ChangePassword(server, "100250", "Consulta2025!", "Consulta2024!"); }
    }

    [Fact]
    public void DemoMode_FiveLogoTaps_BackLeaves_SurvivesRestart_LogoutClearsIt()
    {
        // Both sessions share this directory, so the second starts from what the first saved.
        var data = HostSession.NewDataDir();
        try
        {
            using (var phone = new HostSession(server, output, data))
            {
                phone.Do("tap Salva e Continua");
                phone.Do("tap Accedi");
                // Five taps on the logo switch demo mode on, and imgBack leaves it.
                for (int i = 0; i < 5; i++) phone.Do("tap logoImage");
                phone.AssertShows("label #lblDemo \"VERSIONE DEMO\"");
                phone.Do("tap imgBack");
                phone.AssertNotShows("VERSIONE DEMO");
                phone.Do("tap Accedi");
                phone.Do("type eCity Ver");
                // Outside demo, searches go to /api/v5 and in demo to /demo/api/v5. Counting the
                // full path tells the two apart.
                Assert.Equal(1, Requests("GET /api/v5/GetElencoComuni?src=Ver", 1));
                for (int i = 0; i < 5; i++) phone.Do("tap logoImage");
                phone.Do("tap Accedi");
                phone.Do("type eCity Chi");
                Assert.Equal(1, Requests("GET /demo/api/v5/GetElencoComuni?src=Chi", 1));
                phone.Do("select lstCities 0");
                phone.Do("type eUsername 200101");
                phone.Do("type ePassword Valle2024!");
                phone.Do("tap Login");
            }
            // This is counted before the restart, so the check below sees a request made by the
            // restarted app.
            var profiles = Requests("GET /demo/api/v5/GetUserProfile", 1);
            using (var phone = new HostSession(server, output, data))   // a restart keeps the demo
            {
                phone.AssertShows("== DashboardHomePage", "Giorgio Bianchi");
                Assert.True(Requests("GET /demo/api/v5/GetUserProfile", profiles + 1) > profiles);
                phone.Do("menu");
                phone.Do("tap Logout");
                phone.Do("answer Sì");
                phone.Do("tap Accedi");
                phone.Do("type eCity Gon");
                Assert.Equal(1, Requests("GET /api/v5/GetElencoComuni?src=Gon", 1));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void RemoveLocalData_CancelKeepsSavedUsersAndLogin_ConfirmClearsThem()
    {
        // A separate server keeps 100241's policy unaccepted, whatever other tests accept on the
        // shared one.
        using var own = new ServerFixture();                   // Sara's policy stays unaccepted here
        var data = HostSession.NewDataDir();
        try
        {
            using (var phone = Login("100241", "Privacy2024!", phone: new HostSession(own, output, data), on: own))
            {
                phone.AssertShows("== PolicyPage");
                phone.Do("back");
                // This reads the app's SQLite file directly and counts one row per saved login.
                int Saved() { using var db = new SQLiteConnection(Path.Combine(data, "comunicadb_V1.db3")); return db.Table<UserLogin>().Count(); }
                Assert.Equal(1, Saved());
                phone.Do("tap Rimuovi dati locali");
                // Esci is the cancel choice here, so the saved row must still be there.
                phone.Do("answer Esci");
                Assert.Equal(1, Saved());
                phone.Do("tap Rimuovi dati locali");
                phone.AssertShows("[alert] ATTENZIONE: Cliccando Procedi saranno rimossi tutti i dati");
                phone.Do("answer Procedi");
                Assert.Equal(0, Saved());
            }
            using (var phone = new HostSession(own, output, data))   // the saved login went too
                phone.AssertShows("== LoginPage");
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void AccessibilityStatement_AndVideoTutorials()
    {
        using var phone = Town();
        Assert.Contains("[browser] " + server.Url + "web/Accessibilita?os=android -> 200", phone.Do("tap btnDichAcc"));
        phone.Do("tap videos");
        phone.AssertShows("== dialogVideos", "Come usare l'app");
        phone.Do("select 0");
        phone.AssertShows("== TutorialPage", "web/Player?urlVideo=");
        phone.Do("tap imgBack");
        phone.AssertShows("== dialogVideos", "Come usare l'app");
    }

    [Fact]
    public void PrivacyPolicy_AcceptedOnceThenDashboard()
    {
        // Checking first shows the policy page below comes from the unaccepted state.
        Assert.False((bool)Api(server, "GetUserConfig", Token("100241", "Privacy2024!"))["PolicySubscribed"]);
        using var phone = Login("100241", "Privacy2024!");
        phone.AssertShows("== PolicyPage", "Informativa sul trattamento dei dati personali per Sara Verdi");
        phone.Do("link Accetto");
        // The dashboard is expected only once this 11-second wait has passed after accepting.
        phone.Do("wait 11000");
        phone.AssertShows("== DashboardHomePage", "Sara Verdi");
        Assert.True((bool)Api(server, "GetUserConfig", Token("100241", "Privacy2024!"))["PolicySubscribed"]);

        using var own = new ServerFixture();                   // not accepted, then a restart: the dashboard asks for it
        var data = HostSession.NewDataDir();
        try
        {
            using (var first = Login("100241", "Privacy2024!", phone: new HostSession(own, output, data), on: own))
                first.Do("back");
            using var again = new HostSession(own, output, data);
            // This gives the restarted app time to put the policy page up before the check.
            again.Do("wait 300");
            again.AssertShows("== PolicyPage", "Informativa sul trattamento dei dati personali per Sara Verdi");
            again.Do("menu");                                  // left for the profile and back again
            again.Do("tap Profilo");
            again.Do("back");
            again.Do("link Accetto");
            again.Do("wait 11000");
            again.AssertShows("== DashboardHomePage", "Sara Verdi");
            // After acceptance, the policy page must not come back on its own.
            again.Do("wait 300");
            again.AssertNotShows("== PolicyPage");
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void TrackingConsent_CloseLeavesItOff_SaveFollowsTheSwitchesAndIsNotAskedAgain()
    {
        var data = HostSession.NewDataDir();
        var refused = HostSession.NewDataDir();
        try
        {
            using (var phone = new HostSession(server, output, data))
            {
                // Closing without saving sends no tracker events and leaves consent unasked, so
                // the page shows again on the next start.
                phone.Do("tap Chiudi");
                Assert.DoesNotContain("[tracker]", phone.Do("tap lblResetPassword"));
            }
            using (var phone = new HostSession(server, output, data))
            {
                phone.AssertShows("== PrivacyPolicy", "switch #swNecessari off", "switch #swEsperienza off", "switch #swMarketing off");
                // Only swEsperienza is turned on, and that alone is enough for user_action events
                // to appear.
                phone.Do("tap swEsperienza");
                phone.Do("tap Salva e Continua");
                Assert.Contains("[tracker] user_action", phone.Do("tap lblResetPassword"));
            }
            using (var phone = new HostSession(server, output, data))
            {
                phone.AssertShows("== LoginPage");
                Assert.Contains("[tracker] user_action", phone.Do("tap lblResetPassword"));
            }

            using (var phone = new HostSession(server, output, refused))   // every switch left off: refused
            {
                phone.Do("tap Salva e Continua");
                Assert.DoesNotContain("[tracker]", phone.Do("tap lblResetPassword"));
            }
            using (var phone = new HostSession(server, output, refused))
            {
                phone.AssertShows("== LoginPage");
                // Startup output is included, so events sent while the app starts are caught too.
                Assert.DoesNotContain("[tracker]", phone.Startup + phone.Do("tap lblResetPassword"));
            }
        }
        finally { Directory.Delete(data, true); Directory.Delete(refused, true); }
    }

    [Fact]
    public void SavedLoginOpensDashboardOnRestart_LogoutClearsIt()
    {
        var data = HostSession.NewDataDir();
        try
        {
            using (var phone = Login("100235", "Mensa2024!", phone: new HostSession(server, output, data)))
                phone.AssertShows("== DashboardHomePage");
            using (var phone = new HostSession(server, output, data))
                phone.AssertShows("== DashboardHomePage", "Anna Rossi");

            // the preferences lost the login while the saved users stay in the database: the last saved user's comes back
            var prefs = Path.Combine(data, "preferences.json");
            var kept = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(prefs));
            // Only the four login keys are removed; the other preferences, such as consent, stay.
            foreach (var key in new[] { "username", "password", "token", "cityCode" }) kept[""]!.AsObject().Remove(key);
            File.WriteAllText(prefs, kept.ToJsonString());
            using (var phone = new HostSession(server, output, data))
            {
                phone.AssertShows("== DashboardHomePage", "Anna Rossi");
                phone.Do("menu");
                phone.Do("tap Logout");
                phone.AssertShows("dialog [alert] Uscita applicazione: Sei sicuro di voler uscire dall' applicazione? (Sì | No)");
                phone.Do("answer No");
                phone.AssertNotShows("== LoginPage");
                phone.Do("tap Logout");
                phone.Do("answer Sì");
                phone.AssertShows("== LoginPage");
            }
            // After logout, a restart opens the login page even though saved users could restore a
            // login.
            using (var phone = new HostSession(server, output, data))
                phone.AssertShows("== LoginPage");
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void LinkFromTheOs_ReachesTheLoginPage()
    {
        using var phone = Town();
        using var noRedirect = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var link = noRedirect.GetAsync(server.Url + "idp/login?idp=demoid&city=1001").Result.Headers.Location!.OriginalString;
        Assert.StartsWith("velmevexv5://", link);
        // The link is handed to the app as the operating system would hand it over.
        phone.Do("open " + link);
        phone.AssertShows("== ChoiceOfAssociatedSpidUsers", "ROSSI LUCA | 100234");
    }
}
