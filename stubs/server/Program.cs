// Stand-in for the meal-service backend: the replacement server for the app's REST API (/api/v5/ and /demo/api/v5/), loopback only.
using System.Net;
using System.Text.RegularExpressions;
using MealServer;
using Newtonsoft.Json;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var urls = builder.Configuration["urls"] ?? builder.Configuration["ASPNETCORE_URLS"];
if (string.IsNullOrEmpty(urls)) { urls = "http://127.0.0.1:5080"; builder.WebHost.UseUrls(urls); }
foreach (var u in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
{
    var host = new Uri(u.Replace("*", "wildcard").Replace("+", "wildcard")).Host;
    if (!(host == "localhost" || (IPAddress.TryParse(host.Trim('[', ']'), out var ip) && IPAddress.IsLoopback(ip))))
    {
        Console.Error.WriteLine($"refusing to listen on {u}: loopback addresses only");
        return 2;
    }
}
var app = builder.Build();
app.Use(async (ctx, next) =>
{
    try { await next(); }
    finally { Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} {ctx.Response.StatusCode}"); }
});
var seedPath = Path.Combine(AppContext.BaseDirectory, "seed.json");
Api.Map(app, "", new Store(seedPath, "prod"));
Api.Map(app, "/demo", new Store(seedPath, "demo"));
app.MapGet("/", () => Results.Text("meal-service backend stand-in: API under /api/v5/ and /demo/api/v5/\n"));
Console.WriteLine($"meal-service backend stand-in listening on {urls}");
app.Run();
return 0;

static class Api
{
    public static IResult Json(object o) => Results.Text(JsonConvert.SerializeObject(o), "application/json; charset=utf-8");
    public static string Base(HttpRequest r, string prefix) => $"{r.Scheme}://{r.Host}{prefix}";
    public static string BearerOf(HttpRequest r)
    {
        var h = r.Headers.Authorization.ToString();
        return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h.Substring(7).Trim() : null;
    }
    static IResult Unauthorized(string msg) => Results.Text(JsonConvert.SerializeObject(new { resultDescription = msg }), "application/json", statusCode: 401);
    static IResult Fail(string msg) => Json(new { Successful = false, MessageToShow = msg, Message = msg, Detail = "" });
    static IResult Ok(string msg) => Json(new { Successful = true, MessageToShow = msg, Message = "OK", Detail = "" });

    static object Record(Presence p) => new
    {
        CodiceUtente = int.Parse(p.User), Giorno = Store.D(p.Day), GiornoDT = Store.DT(p.Day), Bianco = p.Bianco,
        TipoRecord = p.Tipo, DataInserimentoDate = Store.DT(p.Inserted)
    };
    static object NewsJson(NewsConf n, DateTime today) => new
    {
        n.ID, n.Title, n.Text, n.Author, HtmlText = "<p>" + WebUtility.HtmlEncode(n.Text) + "</p>", ContentURL = (string)null,
        PublishingDate = Store.D(n.Date(today)), PublishingDateDT = Store.DT(n.Date(today).Date)
    };
    static object Invoice(Invoice i) => new
    {
        i.Numero, Stato = i.Paid ? "Pagata" : "Non pagata", Importo = Store.Euro(i.Meals * i.Price),
        DataEmissione = Store.Ita(i.Issued), DataScadenza = Store.Ita(i.Issued.AddDays(30)), Periodo = Store.Periodo(i)
    };
    static double Unpaid(Store st, User u) => Math.Round(st.S.Invoices.Where(i => i.User == u.Code && !i.Paid).Sum(i => i.Meals * i.Price), 2);

    public static void Map(WebApplication app, string prefix, Store st)
    {
        var g = app.MapGroup(prefix + "/api/v5");
        Pages.Map(app, prefix, st);

        // Resolves the bearer of a request; null => the caller answers 401.
        Principal Who(HttpRequest r) => st.Resolve(BearerOf(r), out _);

        // ---------------- anonymous ----------------
        g.MapGet("/GetElencoComuni", (string src) =>
        {
            var q = (src ?? "").Trim();
            return Json(st.S.Cities.Where(c => q == "" || c.Name.Contains(q, StringComparison.OrdinalIgnoreCase) || c.Code.Contains(q, StringComparison.OrdinalIgnoreCase))
                .Select(c => new { c.Code, c.Name }));
        });

        g.MapGet("/GetInfoSpid/{id}", (string id, HttpRequest r) =>
        {
            var c = st.City(id);
            if (c == null) return Results.NotFound();
            var b = Base(r, prefix);
            var idps = c.IdPs.Select(p => new { Nome = p.Nome, Url = $"{b}/idp/login?idp={p.Key}&city={c.Code}", Img = p.NoImage ? null : $"{b}/img/spid-idp-{p.Key}.svg" }).ToList();
            var videos = Videos(st, "generica", b);
            return Json(new
            {
                c.AbilitaAggiuntaDelegati, c.CredenzialiAbilitate,
                LinkAgidDichiarazioneAccessibilitaIos = b + "/web/Accessibilita?os=ios",
                LinkAgidDichiarazioneAccessibilitaAndroid = b + "/web/Accessibilita?os=android",
                UrlPlayerVideo = b + "/web/Player",
                DisabilitaDelegati = c.AbilitaMenuDelegati,
                Video = new { VideoVelmeVex = videos },
                IscrizioneInfo = c.Iscrizione ? new
                {
                    IscrizioneAbilitata = true, IscrizioneLink = b + "/iscrizioni/nuova", IscrizioneRedirectIdentitaDigitali = b + "/iscrizioni/identita",
                    IscrizioneCredenzialiAbilitata = true, IscrizioneSpidAbilitata = c.IdentityKind == "SPID", IscrizioneMyIdAbilitata = c.IdentityKind == "MYID",
                    IscrizioneCieAbilitata = c.CieIdentity != null
                } : null,
                CieInfo = c.CieIdentity != null ? new { CieAbilitato = true, urlCie = $"{b}/cie/login?city={c.Code}" } : null,
                SpidInfo = c.IdentityKind == "SPID" ? new
                {
                    SpidAbilitato = true, imgTastoSpid = b + "/img/spid-button.png", testoTastoSpid = "Entra con SPID", IdPElenco = idps
                } : null,
                MyIdInfo = c.IdentityKind == "MYID" ? new { MyIdAbilitato = true, imgTastoSpid = b + "/img/myid-button.png", testoTastoMyId = "Entra con MyID", IdPElenco = idps } : null
            });
        });

        g.MapPost("/ResetPassword", async (HttpRequest r) =>
        {
            var f = await Form(r);
            var c = st.City(f["IdDataBase"]);
            if (c == null) return Fail("Comune non riconosciuto");
            var u = st.User(c.Code, ((string)f["codiceUser"] ?? "").Trim());
            if (u == null) return Fail("Codice utente non trovato per il comune selezionato");
            if (!string.Equals(u.Email, ((string)f["Email"] ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                return Fail("L'indirizzo e-mail non corrisponde a quello registrato");
            return Ok($"Ti abbiamo inviato le istruzioni per reimpostare la password all'indirizzo {u.Email}");
        });

        // ---------------- session ----------------
        g.MapGet("/GetUserConfig", (HttpRequest r) =>
        {
            var p = st.Resolve(BearerOf(r), out var err);
            if (p == null) return Json(new { Successful = false, Message = err, User = new { } });
            return Json(UserConfig(st, p, Base(r, prefix)));
        });

        IResult Associated(HttpRequest r)
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            var users = p.Payer != null ? st.UsersOf(p.Payer.Code) : new List<User> { p.User };
            return Json(users.Select(u => new
            {
                CodiceUtente = u.Code, NomeCompletoUtente = $"{u.Cognome} {u.Nome}".ToUpperInvariant(), Bearer = st.TokenFor(p, u), Delegato = false, Checked = false
            }));
        }
        g.MapGet("/GetUtentiAssociatiAPagante", Associated);
        g.MapGet("/GetUtentiAssociatiPaganteDelegato", Associated);

        g.MapGet("/GetPasswordConstraints", (HttpRequest r) =>
        {
            if (Who(r) == null) return Unauthorized("Token non valido");
            var c = st.S.PasswordConstraints;
            return Json(new { Text = Store.B64(c.Text), c.MinLenght, c.MaxLenght, c.NumberRequired, c.SpecialCharRequired, c.UpperCaseRequired, c.LowerCaseRequired });
        });

        g.MapPost("/ChangePassword", async (HttpRequest r) =>
        {
            var p = Who(r);
            if (p == null) return Fail("Sessione non valida: effettua di nuovo l'accesso");
            if (p.Identity != null) return Fail("Con l'accesso tramite identità digitale la password non si cambia dall'app");
            var f = await Form(r);
            string old = f["OldPassword"], n1 = f["NewPassword"], n2 = f["NewPassword2"];
            if (old != p.User.Password) return Fail("La password attuale non è corretta");
            if (string.IsNullOrEmpty(n1) || n1 != n2) return Fail("Le due nuove password non coincidono");
            if (n1 == old) return Fail("La nuova password deve essere diversa da quella attuale");
            var errs = st.CheckPasswordRules(n1);
            if (errs.Count > 0) return Fail("La nuova password non rispetta i requisiti: " + string.Join("; ", errs));
            lock (st.Lock)
            {
                p.User.Password = n1;
                p.User.PasswordExpiry = st.Today.AddDays(st.S.PasswordConstraints.ValidityDays);
            }
            return Json(new { Successful = true, MessageToShow = "Password modificata correttamente" });
        });

        g.MapGet("/GetUserProfile", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            var u = p.User; var pa = p.Payer ?? new Payer();
            return Json(new
            {
                UserName = u.Code, FullName = $"{u.Cognome} {u.Nome}".ToUpperInvariant(), u.Nome, u.Cognome, u.Scuola, u.Classe, u.CodiceDieta, u.Dieta,
                LU = u.ServesOn(new DateTime(2024, 1, 1)), MA = u.ServesOn(new DateTime(2024, 1, 2)), ME = u.ServesOn(new DateTime(2024, 1, 3)),
                GI = u.ServesOn(new DateTime(2024, 1, 4)), VE = u.ServesOn(new DateTime(2024, 1, 5)), SA = u.ServesOn(new DateTime(2024, 1, 6)), DO = u.ServesOn(new DateTime(2024, 1, 7)),
                FullNameTutore = $"{pa.Cognome} {pa.Nome}".Trim().ToUpperInvariant(), pa.Indirizzo, pa.CAP, pa.Citta, pa.Cellulare, Email = pa.Email ?? u.Email,
                UrlProfilo = new { ActionType = "URL", Path = Base(r, prefix) + "/web/Profilo", Target = "_blank" }
            });
        });

        // ---------------- menu ----------------
        IResult Menu(HttpRequest r, string date, string diet)
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            if (r.Headers["API"].ToString() != p.City.ApiKey) return Results.Text("{\"resultDescription\":\"API key non valida\"}", "application/json", statusCode: 403);
            var d = Store.ParseDate(date);
            if (d == null) return Results.BadRequest();
            return Json(DayMenu(st, d.Value, diet ?? p.User.CodiceDieta, Base(r, prefix)));
        }
        g.MapGet("/GetDayMenu", (HttpRequest r, string date) => Menu(r, date, null));
        g.MapGet("/GetDayMenuByDietId", (HttpRequest r, string data, string dietaId) => Menu(r, data, string.IsNullOrEmpty(dietaId) ? null : dietaId));
        g.MapGet("/GetDayMenuDetail", (HttpRequest r, string date, int? piattoId) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            if (r.Headers["API"].ToString() != p.City.ApiKey) return Results.Text("{\"resultDescription\":\"API key non valida\"}", "application/json", statusCode: 403);
            var d = Store.ParseDate(date);
            var dish = st.S.Dishes.FirstOrDefault(x => x.Id == piattoId);
            if (d == null || dish == null) return Results.NotFound();
            // the dish must be on that day's menu of the user's diet
            int wd = ((int)d.Value.DayOfWeek + 6) % 7 + 1;
            if (!st.S.Menus.Any(m => m.Diet == p.User.CodiceDieta && m.WeekDay == wd && m.Dishes.Contains(dish.Id))) return Results.NotFound();
            var b = Base(r, prefix);
            return Json(new
            {
                Recipe = Store.B64(dish.Recipe),
                Ingredients = dish.Ingredients.Select(i => new { i.Id, Name = Store.B64(i.Name), URI = Store.B64($"{b}/img/{i.Image}"), i.Grams, i.KCal, i.Carboidrats })
            });
        });

        // ---------------- presences ----------------
        g.MapGet("/GetMovimentiPresenze", (HttpRequest r, string dal, string al) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            var from = Store.ParseDate(dal); var to = Store.ParseDate(al);
            if (from == null || to == null) return Results.BadRequest();
            return Json(st.Movements(p.User.Code, from.Value, to.Value).Select(Record));
        });
        g.MapPost("/PostDisdetta", async (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Fail("Sessione non valida: effettua di nuovo l'accesso");
            var f = await Form(r);
            var day = Store.ParseDate(f["Giorno"]);
            if (day == null) return Fail("Data non valida");
            var err = st.ApplyCausale(p.User, day.Value, f["Causale"]);
            if (err != null) return Fail(err);
            var what = ((string)f["Causale"]).ToLowerInvariant() switch
            {
                "d" => "Disdetta registrata", "x" => "Disdetta annullata", "s" => "Servizio sospeso", "a" => "Servizio riattivato", _ => "Pasto in bianco prenotato"
            };
            var when = ((string)f["Causale"]).ToLowerInvariant() is "s" or "a" ? "dal" : "per il";
            return Json(new { Successful = true, MessageToShow = $"{what} {when} {Store.Ita(day.Value)}" });
        });

        // ---------------- content ----------------
        g.MapGet("/GetNews", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            return Json(st.S.News.Where(n => n.City == p.City.Code).Select(n => NewsJson(n, st.Today)));
        });
        g.MapGet("/GetComunicazioni", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            return Json(st.S.Communications.Where(c => c.City == p.City.Code).OrderByDescending(c => c.Date(st.Today)).Select(c => new
            {
                c.ID, c.Subject, Text = WebUtility.HtmlEncode(c.Text), CreationDate = Store.D(c.Date(st.Today)), CreationDateDT = Store.DT(c.Date(st.Today).Date.AddHours(9))
            }));
        });
        g.MapGet("/GetVideo", (HttpRequest r, string sezione) =>
        {
            if (Who(r) == null) return Unauthorized("Token non valido");
            return Json(new { VideoVelmeVex = Videos(st, sezione ?? "generica", Base(r, prefix)) });
        });
        g.MapGet("/GetEsercenti", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            return Json(st.S.Merchants.Where(m => m.City == p.City.Code).Select(m => new { m.Codice, m.Descrizione, m.Indirizzo, m.CAP, m.Citta, m.Provincia, m.GPSLat, m.GPSLong }));
        });

        // ---------------- payments ----------------
        g.MapGet("/GetRicariche", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            return Json(st.S.Recharges.Where(x => x.User == p.User.Code).OrderByDescending(x => x.At).Select(x => new
            {
                CodiceUtente = x.User, Data = Store.Ita(x.At), DataDate = Store.DT(x.At), x.Negozio, Importo = Store.Euro(x.Importo), Causale = "Ricarica", Servizio = x.Service
            }));
        });
        g.MapGet("/GetFatture", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            return Json(st.S.Invoices.Where(i => i.User == p.User.Code).OrderByDescending(i => i.Issued).Select(Invoice));
        });
        g.MapGet("/GetDettaglioFattura", (HttpRequest r, string codicefattura) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            var i = st.S.Invoices.FirstOrDefault(x => x.User == p.User.Code && x.Numero.ToString() == (codicefattura ?? "").Trim());
            if (i == null) return Json(Array.Empty<object>());
            var svc = p.User.Services.FirstOrDefault()?.Name ?? "Refezione";
            return Json(new[] { new { Fattura = Invoice(i), Dettaglio = new[] {
                $"{svc}: {i.Meals} pasti x {Store.Euro(i.Price)} = {Store.Euro(i.Meals * i.Price)}",
                $"Periodo: {Store.Periodo(i)}",
                i.Paid ? $"Pagata il {Store.Ita(i.Issued.AddDays(10))}" : $"Da pagare entro il {Store.Ita(i.Issued.AddDays(30))}" } } });
        });
        g.MapGet("/GetElencoSaldiServizi", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            var u = p.User; var days = new[] { "LU", "MA", "ME", "GI", "VE", "SA", "DO" }.ToDictionary(k => k, k => (u.Days ?? "").Contains(k) ? "1" : "0");
            var total = u.Services.Sum(s => s.Saldo);
            return Json(new
            {
                iscrizioniServizi = u.Services.Select(s => new
                {
                    CodiceServizio = s.Code, DescrizioneServizio = s.Name, s.Saldo, IscrizioneServizio = "1", R_UTENTE = u.Code,
                    inizio_serv = st.SchoolYears()[0].Substring(0, 4) + "-09-12", fine_serv = "", s.Addebito,
                    LU = days["LU"], MA = days["MA"], ME = days["ME"], GI = days["GI"], VE = days["VE"], SA = days["SA"], DO = days["DO"],
                    saldoPagante = Store.Euro(total), CodicePianoPagamenti = "PP1", CodiceFascia = "F1", ImportoServizio = s.Importo,
                    QuotafissaServizio = s.QuotaFissa, s.Importo, Sconto = "0", DettaglioPianoPagamenti = (object)null
                }),
                SaldoPaganteRefezione = Store.Euro(u.Services.Where(s => s.Code == "REF").Sum(s => s.Saldo)),
                UrlDatiServizi = Base(r, prefix) + "/web/Servizi"
            });
        });
        g.MapGet("/GetAnniScolastici", (HttpRequest r) =>
        {
            if (Who(r) == null) return Unauthorized("Token non valido");
            return Json(st.SchoolYears().Select(y => new { NomeAs = y }));
        });
        g.MapGet("/GetGeneraEstrattoConto", (HttpRequest r, string NomeAs) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            var m = Regex.Match(NomeAs ?? "", @"^(\d{4})\s*[/\-]\s*(\d{4})$");
            if (!m.Success) return Json(new { Message = "KO", MessageToShow = "Anno scolastico non valido", Detail = "", Successful = false });
            int y = int.Parse(m.Groups[1].Value);
            return Json(Statement(st, p, r, prefix, "Estratto conto", $"estratto_conto_{y}_{y + 1}.pdf", new DateTime(y, 9, 1), new DateTime(y + 1, 8, 31)));
        });
        g.MapGet("/GetSezione730", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            return Json(new { Abilitato = p.City.Sezione730, Message = p.City.Sezione730 ? "" : p.City.Sezione730Message });
        });
        g.MapGet("/GetGenera730", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            if (!p.City.Sezione730) return Json(new { Message = "KO", MessageToShow = p.City.Sezione730Message, Detail = "", Successful = false });
            if (string.IsNullOrEmpty(p.User.CodiceFiscale) || string.IsNullOrEmpty(p.Payer?.CodiceFiscale))
                return Json(new { Message = "KO", MessageToShow = "Indica il codice fiscale dell'utente e del pagante", Detail = "", Successful = false });
            int y = st.Today.Year - 1;
            return Json(Statement(st, p, r, prefix, $"Attestazione spese per dichiarazione 730 - anno {y}", $"730_{y}_{p.User.Code}.pdf", new DateTime(y, 1, 1), new DateTime(y, 12, 31)));
        });
        g.MapGet("/GetGeneraWelfare", (HttpRequest r, string dal, string al) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            if (!p.City.Welfare) return Json(new { Message = "KO", MessageToShow = "La dichiarazione welfare non è disponibile", Detail = "", Successful = false });
            var from = Store.ParseDate(dal); var to = Store.ParseDate(al);
            if (from == null || to == null || from > to) return Json(new { Message = "KO", MessageToShow = "Periodo non valido", Detail = "", Successful = false });
            return Json(Statement(st, p, r, prefix, $"Dichiarazione welfare dal {Store.Ita(from.Value)} al {Store.Ita(to.Value)}", $"welfare_{from:yyyyMMdd}_{to:yyyyMMdd}.pdf", from.Value, to.Value));
        });

        // ---------------- tax-code data ----------------
        g.MapGet("/GetCFUtentePagante", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            return Json(new { CFUtente = p.User.CodiceFiscale ?? "", CFPagante = p.Payer?.CodiceFiscale ?? "", MessageToShow = (string)null });
        });
        g.MapGet("/GetCFUtentePaganteDetail", (HttpRequest r, string tipo, string cf) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            Person who = string.Equals(tipo, "pagante", StringComparison.OrdinalIgnoreCase) ? p.Payer : p.User;
            if (who == null) return Results.NotFound();
            var born = Store.ParseDate(who.DataNascita) ?? new DateTime(2000, 1, 1);
            return Json(new
            {
                Codice = int.Parse(who.Code), who.Nome, who.Cognome, CodiceFiscale = who.CodiceFiscale ?? "", DataNascita = Store.D(born), DataNascitaDT = Store.DT(born),
                Sesso = who.Sesso ?? "M", ProvinciaNascita = who.ProvinciaNascita ?? "", CittaNascita = who.CittaNascita ?? ""
            });
        });
        g.MapPost("/UpdateCFUtentePagante", async (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Fail("Sessione non valida");
            var f = await Form(r);
            Person who = string.Equals(f["Tipo"], "pagante", StringComparison.OrdinalIgnoreCase) ? p.Payer : p.User;
            if (who == null) return Fail("Pagante non trovato");
            var err = ValidatePerson(st, f);
            if (err != null) return Fail(err);
            lock (st.Lock) Fill(who, f);
            return Json(new { Message = "OK", MessageToShow = "Dati aggiornati correttamente", Detail = "", Successful = true });
        });

        // ---------------- delegates ----------------
        object DelegateJson(AccessDelegate d) => new
        {
            Id = d.Id.ToString(), d.Nome, d.Cognome, d.CodiceFiscale, DataNascita = Store.D(Store.ParseDate(d.DataNascita) ?? DateTime.Today),
            DataNascitaDT = Store.DT(Store.ParseDate(d.DataNascita) ?? DateTime.Today), d.Sesso, d.ProvinciaNascita, d.CittaNascita, r_Pagante = d.Payer
        };
        g.MapGet("/GetDelegatiAccesso", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            lock (st.Lock) return Json(st.S.Delegates.Where(d => d.Payer == p.Payer?.Code).OrderBy(d => d.Id).Select(DelegateJson).ToList());
        });
        g.MapGet("/GetDetailDelegatoAccesso/{id}", (HttpRequest r, string id) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            AccessDelegate d; lock (st.Lock) d = st.S.Delegates.FirstOrDefault(x => x.Id.ToString() == id && x.Payer == p.Payer?.Code);
            if (d == null) return Results.NotFound();
            return Json(new
            {
                Id = d.Id.ToString(), d.Nome, d.Cognome, d.CodiceFiscale, DataNascita = Store.D(Store.ParseDate(d.DataNascita) ?? DateTime.Today), d.Sesso,
                d.ProvinciaNascita, d.CittaNascita, R_Pagante = d.Payer, UtentiAssociatiADelegato = d.Users.Select(u => new { IdUtente = u }), UtentidaAssociareDelegato = Array.Empty<object>()
            });
        });
        g.MapPost("/AddDelegatoAccesso", async (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Fail("Sessione non valida");
            if (p.Payer == null) return Fail("Pagante non trovato");
            if (!p.City.AbilitaAggiuntaDelegati) return Fail("L'aggiunta dei delegati non è abilitata per questo comune");
            var f = await Form(r);
            var err = ValidatePerson(st, f);
            if (err != null) return Fail(err);
            lock (st.Lock)
                if (st.S.Delegates.Any(d => d.Payer == p.Payer.Code && string.Equals(d.CodiceFiscale, f["CodiceFiscale"], StringComparison.OrdinalIgnoreCase)))
                    return Fail("Esiste già un delegato con questo codice fiscale");
            var del = new AccessDelegate();
            Fill(del, f); del.Users = Flagged(st, p, f);
            st.AddDelegate(p.Payer.Code, del);
            return Json(new { Successful = true, MessageToShow = $"Delegato {del.Nome} {del.Cognome} aggiunto" });
        });
        g.MapPost("/UpdateDelegatoAccesso", async (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Fail("Sessione non valida");
            var f = await Form(r);
            AccessDelegate d; lock (st.Lock) d = st.S.Delegates.FirstOrDefault(x => x.Id.ToString() == ((string)f["Id"] ?? "").Trim() && x.Payer == p.Payer?.Code);
            if (d == null) return Fail("Delegato non trovato");
            if (!p.City.AbilitaAggiuntaDelegati) return Fail("La modifica dei delegati non è abilitata per questo comune");
            var err = ValidatePerson(st, f);
            if (err != null) return Fail(err);
            lock (st.Lock) { Fill(d, f); d.Users = Flagged(st, p, f); }
            return Json(new { Successful = true, MessageToShow = $"Delegato {d.Nome} {d.Cognome} aggiornato" });
        });
        g.MapPost("/RemoveDelegatoAccesso", async (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Fail("Sessione non valida");
            var f = await Form(r);
            lock (st.Lock)
            {
                var d = st.S.Delegates.FirstOrDefault(x => x.Id.ToString() == ((string)f["Id"] ?? "").Trim() && x.Payer == p.Payer?.Code);
                if (d == null) return Fail("Delegato non trovato");
                st.S.Delegates.Remove(d);
                return Json(new { Successful = true, MessageToShow = $"Delegato {d.Nome} {d.Cognome} eliminato" });
            }
        });
        g.MapGet("/GetProvince", (HttpRequest r) =>
        {
            if (Who(r) == null) return Unauthorized("Token non valido");
            var o = new Dictionary<string, string>(); int i = 1;
            foreach (var k in st.S.Provinces.Keys) o[(i++).ToString()] = k;
            return Json(o);
        });
        g.MapGet("/GetComuni", (HttpRequest r, string Provincia) =>
        {
            if (Who(r) == null) return Unauthorized("Token non valido");
            var key = st.S.Provinces.Keys.FirstOrDefault(k => string.Equals(k, (Provincia ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            var o = new Dictionary<string, string>(); int i = 1;
            if (key != null) foreach (var t in st.S.Provinces[key]) o[(i++).ToString()] = t;
            return Json(o);
        });

        // ---------------- enrolment ----------------
        g.MapGet("/GetNuovaIscrizioneInterna", (HttpRequest r) =>
        {
            var p = Who(r); if (p == null) return Unauthorized("Token non valido");
            if (!p.City.NuovaIscrizioneInterna) return Json(new { Message = "KO", MessageToShow = "Le nuove iscrizioni non sono abilitate per questo comune", Detail = "", Successful = false });
            if (!p.User.NuovaIscrizione) return Json(new { Message = "KO", MessageToShow = p.User.NuovaIscrizioneMessage ?? "Nuova iscrizione non consentita", Detail = "", Successful = false });
            return Json(new { Message = "OK", MessageToShow = "", Detail = $"{Base(r, prefix)}/iscrizioni/interna?token={Uri.EscapeDataString(p.Token)}", Successful = true });
        });
    }

    // ---------------- helpers ----------------
    public static async Task<IFormCollection> Form(HttpRequest r) => r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;

    static string ValidatePerson(Store st, IFormCollection f)
    {
        if (string.IsNullOrWhiteSpace(f["Nome"]) || string.IsNullOrWhiteSpace(f["Cognome"])) return "Nome e cognome sono obbligatori";
        var cf = ((string)f["CodiceFiscale"] ?? "").Trim();
        if (!Regex.IsMatch(cf, "^[A-Za-z0-9]{16}$")) return "Il codice fiscale deve essere di 16 caratteri alfanumerici";
        if (Store.ParseDate(f["DataNascita"]) == null) return "Data di nascita non valida";
        var s = ((string)f["Sesso"] ?? "").Trim().ToUpperInvariant();
        if (s != "M" && s != "F") return "Sesso non valido";
        var prov = st.S.Provinces.Keys.FirstOrDefault(k => string.Equals(k, ((string)f["ProvinciaNascita"] ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        if (prov == null) return "Provincia di nascita non valida";
        if (!st.S.Provinces[prov].Any(t => string.Equals(t, ((string)f["CittaNascita"] ?? "").Trim(), StringComparison.OrdinalIgnoreCase))) return "Comune di nascita non valido per la provincia indicata";
        return null;
    }

    static void Fill(Person p, IFormCollection f)
    {
        p.Nome = ((string)f["Nome"]).Trim(); p.Cognome = ((string)f["Cognome"]).Trim().Replace('’', '\'');
        p.CodiceFiscale = ((string)f["CodiceFiscale"]).Trim().ToUpperInvariant();
        p.DataNascita = Store.D(Store.ParseDate(f["DataNascita"]).Value);
        p.Sesso = ((string)f["Sesso"]).Trim().ToUpperInvariant();
        p.ProvinciaNascita = ((string)f["ProvinciaNascita"]).Trim().ToUpperInvariant();
        p.CittaNascita = ((string)f["CittaNascita"]).Trim().ToUpperInvariant();
    }

    /// <summary>The users ticked in UtentidaAssociareDelegato[i].UtenteFlaggato, limited to the payer's own users.</summary>
    static List<int> Flagged(Store st, Principal p, IFormCollection f)
    {
        var own = st.UsersOf(p.Payer.Code).Select(u => u.Code).ToHashSet();
        var list = new List<int>();
        foreach (var key in f.Keys)
        {
            if (!Regex.IsMatch(key, @"^UtentidaAssociareDelegato\[\d+\]\.UtenteFlaggato$", RegexOptions.IgnoreCase)) continue;
            var v = ((string)f[key] ?? "").Trim();
            if (v != "" && own.Contains(v) && int.TryParse(v, out var n) && !list.Contains(n)) list.Add(n);
        }
        return list;
    }

    public static List<VideoConf> Section(Store st, string section) => st.S.Videos.TryGetValue(section, out var v) ? v : new List<VideoConf>();
    public static string VideoLink(string b, VideoConf x) => $"{b}/video/{x.ID}.mp4";
    static List<object> Videos(Store st, string section, string b) =>
        Section(st, section).Select(x => (object)new
        {
            x.ID, x.Nome, x.Descrizione, ProductId = 1, AreaId = 1, x.Area, AreaDettaglioId = x.ID, x.Dettaglio, Link = VideoLink(b, x),
            StatoId = 1, IsDeleted = false, VideoSettingsDB = (string)null
        }).ToList();

    static readonly System.Globalization.CultureInfo It = System.Globalization.CultureInfo.GetCultureInfo("it-IT");
    static object DayMenu(Store st, DateTime d, string diet, string b)
    {
        int wd = ((int)d.DayOfWeek + 6) % 7 + 1; // Monday = 1
        var menu = st.S.Menus.FirstOrDefault(m => m.Diet == diet && m.WeekDay == wd) ?? st.S.Menus.FirstOrDefault(m => m.Diet == "STD" && m.WeekDay == wd && diet == null);
        var dishes = (menu?.Dishes ?? new List<int>()).Select(id => st.S.Dishes.First(x => x.Id == id)).ToList();
        var allergenIds = dishes.SelectMany(x => x.Allergens).Distinct().ToHashSet();
        return new
        {
            Allergens = st.S.Allergens.Where(a => allergenIds.Contains(a.Id)).Select(a => new { a.Id, Name = Store.B64(a.Name), URI = Convert.ToBase64String(Pages.Png) }),   // URI: the image itself, Base64 PNG
            Day = new
            {
                Date = Store.D(d), Dd = Store.B64(d.ToString("dd")), Mm = Store.B64(d.ToString("MM")), Year = Store.B64(d.ToString("yyyy")),
                WeekDay = Store.B64(d.ToString("dddd", It)), WeekDayShortName = Store.B64(d.ToString("ddd", It)),
                MonthName = Store.B64(d.ToString("MMMM", It)), MonthShortName = Store.B64(d.ToString("MMM", It))
            },
            Dishes = dishes.Select(x => new { x.Id, Name = Store.B64(x.Name), URI = Store.B64($"{b}/img/{x.Image}") })
        };
    }

    static object Statement(Store st, Principal p, HttpRequest r, string prefix, string title, string file, DateTime from, DateTime to)
    {
        var pays = st.Payments(p.User, from, to);
        if (pays.Count == 0)
            return new { Message = "KO", MessageToShow = $"Nessun pagamento registrato dal {Store.Ita(from)} al {Store.Ita(to)}", Detail = "", Successful = false };
        var lines = new List<string>
        {
            $"Utente: {p.User.Code} {p.User.Cognome} {p.User.Nome} - C.F. {p.User.CodiceFiscale}",
            $"Pagante: {p.Payer?.Cognome} {p.Payer?.Nome} - C.F. {p.Payer?.CodiceFiscale}",
            $"Comune: {p.City.Name}   Periodo: {Store.Ita(from)} - {Store.Ita(to)}", ""
        };
        lines.AddRange(pays.Select(x => $"{Store.Ita(x.Date)}  {x.Description}  EUR {Store.Euro(x.Amount)}"));
        lines.Add(""); lines.Add($"Totale pagato: EUR {Store.Euro(pays.Sum(x => x.Amount))}");
        var id = st.SaveFile(file, Pdf.Make(title, lines));
        return new { Message = "OK", MessageToShow = "", Detail = $"{Base(r, prefix)}/files/{id}/{file}", Successful = true };
    }

    static object UserConfig(Store st, Principal p, string b)
    {
        var u = p.User; var c = p.City; var svc = u.Services.FirstOrDefault();
        var expiry = p.Identity != null ? st.Today.AddYears(1) : u.PasswordExpiry;
        bool post = u.TipoGestione == "POST";
        double unpaid = Unpaid(st, u);
        var block = u.VersioneAppRichiesta == null ? null : $"È disponibile la versione {u.VersioneAppRichiesta} dell'app: aggiornala per continuare a usare il servizio.";
        var news = st.S.News.Where(n => n.City == c.Code).OrderByDescending(n => n.Date(st.Today)).Select(n => NewsJson(n, st.Today)).ToList();
        return new
        {
            Successful = true, Message = (string)null,
            User = new
            {
                UserName = u.Code, Password = (string)null, Source = p.Source, ScadenzaPassword = Store.D(expiry), ScadenzaPasswordDT = Store.DT(expiry),
                PasswordScaduta = expiry < st.Today, FullName = $"{u.Cognome} {u.Nome}".ToUpperInvariant(), DataBaseID = c.DataBaseID,
                u.CodiceCircolo, u.CodiceScuola, u.CodiceClasse
            },
            u.Nome, u.Cognome, u.CodiceDieta, u.Dieta, u.Stato, u.StatoDescrizione,
            Saldo = post ? -unpaid : svc?.Saldo ?? 0,
            InfoSaldo = post ? new { Message = unpaid > 0 ? "Importo fatture da pagare" : "Nessuna fattura da pagare", Importo = unpaid } : null,
            DisdettaOdierna = Record(st.TodayRecord(u)),
            u.TipoGestione, u.Mode, u.PrenotaBianco, News = news, NewsCount = news.Count,
            EsercentiCount = st.S.Merchants.Count(m => m.City == c.Code), ShowMenu = true, c.ApiKey, CustomWidgets = Array.Empty<object>(),
            UrlRicarica = new { ActionType = "URL", Path = b + "/web/Ricarica", Target = "_blank" },
            MessageToShow = (string)null, PolicySubscribed = u.PolicySubscribed, PolicyURL = b + "/web/Policy",
            VisualizzaSoloDietaUtenteComunicaMenu = u.MenuByDiet, DietaUtenteComunicaMenu = u.MenuByDiet ? u.CodiceDieta : null,
            c.IsPagoPa, urlElencoAvvisiPagamento = c.IsPagoPa ? b + "/web/AvvisiPagamento" : null,
            // an app older than the version the user's seed requires is blocked until it is updated from the store
            testoBloccoAppNuova = block, LinkAppNuovaAndroid = b + "/store/android", LinkAppNuovaIOS = b + "/store/ios", testoBloccoApp = block,
            LinkAppIOS = b + "/store/ios", LinkAppAndroid = b + "/store/android", VersioneAppVelmevex = u.VersioneAppRichiesta, VersioneAppAreaSchool = u.VersioneAppRichiesta,
            ServizioSaldo = svc?.Name,   // the service whose balance Saldo is
            PswAttivaSuPagante = false, AbilitaDichiarazioneWelfare = c.Welfare, UrlVideo = b + "/web/Video", UrlPlayerVideo = b + "/web/Player",
            NuovaIscrizioneInternaAbilitata = c.NuovaIscrizioneInterna, RinnoviIscrizioneAbilitati = c.RinnoviIscrizione,
            RinnoviIscrizioneLink = c.RinnoviIscrizione ? b + "/iscrizioni/rinnovi" : null, UrlTman = b, AbilitaMenuDelegati = c.AbilitaMenuDelegati
        };
    }
}
