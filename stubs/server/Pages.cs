// Stand-in for the meal-service backend: the web pages the app opens (identity providers, CIE sign-in, enrolment portal, policy, billing, video, support,
// and the user's services, payment notices, videos, profile, accessibility and store), made from the stored data. Plain pages, no real services.
using System.Net;
using System.Text;

namespace MealServer;

public static class Pages
{
    static IResult Html(string title, string body, int status = 200) => Results.Content(
        $"<!DOCTYPE html><html lang=\"it\"><head><meta charset=\"utf-8\"><title>{E(title)}</title></head><body><h1>{E(title)}</h1>{body}</body></html>",
        "text/html; charset=utf-8", Encoding.UTF8, status);
    static string E(string s) => WebUtility.HtmlEncode(s ?? "");
    static string Q(string s) => Uri.EscapeDataString(s ?? "");
    static IResult Go(string url) => Results.Redirect(url, permanent: false);
    static bool Yes(string v) => string.Equals(v, "true", StringComparison.OrdinalIgnoreCase) || v == "1";
    /// <summary>velmevexv5://error?messaggio=... percent-encoded (the app decodes it).</summary>
    static IResult Error(string msg) => Go("velmevexv5://error?messaggio=" + Q(msg));

    public static void Map(WebApplication app, string prefix, Store st)
    {
        string B(HttpRequest r) => Api.Base(r, prefix);
        string Who(Principal p) => $"{p.User.Nome} {p.User.Cognome} (utente {p.User.Code}, {p.City.Name})";
        // A page about the user the token names: the body (HTML), then who it is for; 401 when the token names nobody.
        IResult UserPage(string token, string title, Func<Principal, string> body) => st.Resolve(token, out _) is { } p
            ? Html(title, $"{body(p)}<p>Utente: {E(Who(p))}</p>") : Html(title, "<p>Sessione non valida.</p>", 401);
        IResult Page(string token, string title, string text) => UserPage(token, title, _ => $"<p>{E(text)}</p>");
        string Sign(Identity id, bool enrol) => "velmevexv5://" + (enrol ? st.IssueSaml(id) : st.IssueLoginToken(id));

        // ---------------- SPID / MyID identity providers ----------------
        app.MapGet(prefix + "/idp/login", (string idp, string city, string iscriviti) =>
        {
            var c = st.City(city);
            var conf = c?.IdPs.FirstOrDefault(x => x.Key == idp);
            if (conf == null) return Error("Gestore di identità sconosciuto");
            if (conf.Refuse != null) return Error(conf.Refuse);
            var id = st.Identity(conf.Identity);
            if (id == null) return Error("Identità non configurata");
            return Go(Sign(id, Yes(iscriviti)));
        });

        // ---------------- CIE ----------------
        app.MapGet(prefix + "/cie/login", (HttpRequest r, string city, string iscriviti) =>
        {
            var c = st.City(city);
            if (c?.CieIdentity == null) return Error("Accesso con CIE non disponibile per questo comune");
            var sid = Store.NewId(12);
            lock (st.Lock) st.CieSessions[sid] = new CieSession { City = c.Code, Iscriviti = Yes(iscriviti) };
            return Go($"{B(r)}/OpenApp?nextUrl={Q($"{B(r)}/cie/auth?session={sid}")}");
        });
        // Without pin: a page saying to open the app. With pin (the CIE device stand-in): 200 text/plain next URL, or 403 text/plain message.
        app.MapGet(prefix + "/OpenApp", (string nextUrl, string pin) =>
        {
            if (pin == null) return Html("Apri l'app", "<p>Avvicina la carta d'identità elettronica al telefono per continuare.</p>");
            if (string.IsNullOrEmpty(nextUrl) || !Uri.TryCreate(nextUrl, UriKind.Absolute, out var next)) return Results.Text("Richiesta CIE non valida", "text/plain; charset=utf-8", statusCode: 403);
            var sid = System.Web.HttpUtility.ParseQueryString(next.Query)["session"];
            CieSession s; lock (st.Lock) st.CieSessions.TryGetValue(sid ?? "", out s);
            if (s == null) return Results.Text("Sessione CIE scaduta o non valida", "text/plain; charset=utf-8", statusCode: 403);
            var id = st.Identity(st.City(s.City).CieIdentity);
            if (id == null || pin.Trim() != id.Pin) return Results.Text("PIN della CIE errato", "text/plain; charset=utf-8", statusCode: 403);
            lock (st.Lock) s.Code = Store.NewId(8);
            return Results.Text(nextUrl + "&code=" + s.Code, "text/plain; charset=utf-8");
        });
        app.MapGet(prefix + "/cie/auth", (string session, string code) =>
        {
            CieSession s; lock (st.Lock) st.CieSessions.TryGetValue(session ?? "", out s);
            if (s == null || s.Code == null || s.Code != code) return Error("Autenticazione CIE non completata");
            lock (st.Lock) st.CieSessions.Remove(session);
            return Go(Sign(st.Identity(st.City(s.City).CieIdentity), s.Iscriviti));
        });

        // ---------------- enrolment portal ----------------
        app.MapGet(prefix + "/iscrizioni/nuova", (HttpRequest r) => Html("Nuova iscrizione",
            $"<p>Compila il modulo di iscrizione al servizio mensa.</p><ul><li><a href=\"{B(r)}/iscrizioni/modulo?download=1\">Modulo di iscrizione</a></li>" +
            $"<li><a href=\"{B(r)}/iscrizioni/files/informativa.pdf\">Informativa</a></li></ul>"));
        app.MapGet(prefix + "/iscrizioni/identita", (HttpRequest r) => Html("Iscrizione con identità digitale",
            "<p id=\"esito\">In attesa dell'identità digitale…</p>" +
            $"<script>function LoginWithSaml(saml){{fetch('{B(r)}/iscrizioni/LoginWithSaml?saml='+encodeURIComponent(saml)).then(function(x){{return x.text();}}).then(function(t){{document.getElementById('esito').innerHTML=t;}});}}</script>" +
            $"<ul><li><a href=\"{B(r)}/iscrizioni/modulo?download=1\">Modulo di iscrizione</a></li><li><a href=\"{B(r)}/iscrizioni/files/informativa.pdf\">Informativa privacy</a></li></ul>"));
        app.MapGet(prefix + "/iscrizioni/LoginWithSaml", (string saml) =>
        {
            string idv; lock (st.Lock) st.Samls.TryGetValue(saml ?? "", out idv);
            var id = idv == null ? null : st.Identity(idv);
            return id == null ? Html("Iscrizione", "<p>Identità non riconosciuta</p>", 403)
                : Html("Iscrizione", $"<p>Benvenuto {E(id.FullName)}: puoi procedere con l'iscrizione ({E(id.Kind)}).</p>");
        });
        app.MapGet(prefix + "/iscrizioni/modulo", () => File(Pdf.Make("Modulo di iscrizione al servizio mensa", new[] { "Nome e cognome dell'utente: ____________", "Scuola e classe: ____________", "Firma del genitore: ____________" }), "modulo.pdf"));
        app.MapGet(prefix + "/iscrizioni/files/{name}", (string name) => File(Pdf.Make("Informativa sul trattamento dei dati", new[] { "I dati sono trattati per la sola gestione del servizio mensa." }), name));
        app.MapGet(prefix + "/iscrizioni/rinnovi", (string token) => Page(token, "Rinnovo iscrizioni", "Rinnova l'iscrizione al servizio per il prossimo anno scolastico."));
        app.MapGet(prefix + "/iscrizioni/interna", (string token) => Page(token, "Nuova iscrizione interna", "Scegli il servizio a cui iscrivere l'utente."));

        // ---------------- pages opened with ?token= ----------------
        app.MapGet(prefix + "/web/Servizi", (string token) => UserPage(token, "Dati servizi", p =>
            Items(p.User.Services.Select(x => $"{x.Name}: saldo € {Store.Euro(x.Saldo)}"), "Nessuna iscrizione ai servizi.")));
        app.MapGet(prefix + "/web/Video", (HttpRequest r, string token) => UserPage(token, "Video tutorial", _ =>
            string.Concat(Api.Section(st, "generica").Select(v => $"<p><a href=\"{B(r)}/web/Player?urlVideo={Q(Api.VideoLink(B(r), v))}\">{E(v.Nome)}</a> {E(v.Descrizione)}</p>"))));
        app.MapGet(prefix + "/web/AvvisiPagamento", (string token) => UserPage(token, "Avvisi di pagamento", p =>
            Items(st.S.Invoices.Where(i => i.User == p.User.Code && !i.Paid)
                .Select(i => $"Fattura n. {i.Numero}: € {Store.Euro(i.Meals * i.Price)}, scadenza {Store.Ita(i.Issued.AddDays(30))}"), "Nessun avviso di pagamento da saldare.")));
        app.MapGet(prefix + "/web/Profilo", (string token) => UserPage(token, "Profilo", p => p.Payer is { } pa
            ? Items(new[] { $"Pagante: {pa.Nome} {pa.Cognome}", $"Codice fiscale: {pa.CodiceFiscale}", $"Indirizzo: {pa.Indirizzo}, {pa.CAP} {pa.Citta}",
                $"Cellulare: {pa.Cellulare}", $"E-mail: {pa.Email}" }, null) : Items(null, "Nessun pagante associato.")));
        // Billing stand-in: it never takes money and never changes anything.
        app.MapGet(prefix + "/web/Ricarica", (string token, string ID) => Page(token, "Ricarica e pagamenti",
            (string.IsNullOrEmpty(ID) ? "Ricarica del conto." : $"Pagamento della fattura n. {ID}.") + " Esito: pagamento non effettuato. Nessun importo è stato addebitato."));
        app.MapGet(prefix + "/web/Player", (string urlVideo) => Html("Video", $"<video controls src=\"{E(urlVideo)}\"></video><p>{E(urlVideo)}</p>"));
        app.MapGet(prefix + "/web/Accessibilita", () => Html("Dichiarazione di accessibilità", "<p>Il servizio è parzialmente conforme.</p>"));
        app.MapGet(prefix + "/store/{platform}", (string platform) => Html("Store " + platform, "<p>Aggiorna l'app VelmeVex all'ultima versione.</p>"));

        // ---------------- privacy policy ----------------
        app.MapGet(prefix + "/web/Policy", (HttpRequest r, string token) => UserPage(token, "Informativa privacy", p =>
            $"<p>Informativa sul trattamento dei dati personali per {E(Who(p))}.</p>" +
            $"<p><a id=\"accetta\" href=\"{B(r)}/Login/PrivacyePolicyAcceptMobile?token={Q(token)}\">Accetto</a></p>"));
        app.MapGet(prefix + "/Login/PrivacyePolicyAcceptMobile", (string token) =>
        {
            var p = st.Resolve(token, out _);
            if (p == null) return Html("Informativa privacy", "<p>Sessione non valida.</p>", 401);
            lock (st.Lock) p.User.PolicySubscribed = true;
            return Html("Informativa privacy", "<p>Informativa accettata.</p>");
        });

        // ---------------- support site ----------------
        app.MapGet(prefix + "/_PlugIns/GetTMANVelmevex", (string cID) =>
            Api.Json(new { result = st.S.Cities.Any(c => c.DataBaseID.ToString() == (cID ?? "").Trim() && c.Support) }));
        // k: Base64 of the query string the app builds (cID = the town's DataBaseID, uGUID = the user code, names, e-mail), URL-escaped
        app.MapGet(prefix + "/_PlugIns/Support", (HttpRequest r, string k) =>
        {
            string plain;
            try { plain = Encoding.UTF8.GetString(Convert.FromBase64String(k ?? "")); } catch (FormatException) { plain = ""; }
            var q = System.Web.HttpUtility.ParseQueryString(plain);
            var c = st.S.Cities.FirstOrDefault(x => x.DataBaseID.ToString() == q["cID"]);
            if (c == null || !c.Support) return Html("Assistenza", "<p>Assistenza non disponibile per questo comune.</p>", 403);
            var u = st.User(c.Code, q["uGUID"]);
            if (u == null) return Html("Assistenza", "<p>Utente non riconosciuto.</p>", 401);
            var tickets = st.S.Tickets.Where(t => t.User == u.Code).ToList();
            return Html("Assistenza", $"<p>Assistenza per {E(u.Nome)} {E(u.Cognome)} (utente {E(u.Code)}). Ticket aperti: {tickets.Count(t => t.Stato == "Aperto")}</p><ul>" +
                string.Concat(tickets.Select(t => $"<li>Ticket {t.Id}: {E(t.Oggetto)} ({E(t.Stato)})" +
                    (t.Allegato == null ? "" : $" <a href=\"{B(r)}/Tickets/DownloadFileAttached?id={t.Id}\">Allegato del ticket {t.Id}</a>") + "</li>")) +
                $"<li><a href=\"{B(r)}/_PlugIns/Support/closechatbot\">Chiudi</a></li></ul>");
        });
        app.MapGet(prefix + "/_PlugIns/Support/closechatbot", () => Html("Assistenza", "<p>Chat chiusa.</p>"));
        app.MapGet(prefix + "/Tickets/DownloadFileAttached", (string id) => st.S.Tickets.FirstOrDefault(t => t.Id.ToString() == id && t.Allegato != null) is { } t
            ? File(Pdf.Make($"Allegato del ticket {t.Id}: {t.Oggetto}", new[] { t.Risposta }), t.Allegato) : Results.NotFound());

        // ---------------- files, images, videos ----------------
        app.MapGet(prefix + "/files/{id}/{name}", (string id, string name) =>
        {
            StoredFile f; lock (st.Lock) st.Files.TryGetValue(id, out f);
            return f == null ? Results.NotFound() : File(f.Content, f.FileName, f.ContentType);
        });
        // Every image name gets the same placeholder: a 1×1 SVG for names ending in .svg,
        // otherwise the 1×1 PNG held in Png. The identity-provider logos and button images the app
        // is pointed to therefore all come out blank here, unlike a real image server.
        app.MapGet(prefix + "/img/{name}", (string name) => name.EndsWith(".svg")
            ? Results.Text("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"1\" height=\"1\"/>", "image/svg+xml")
            : Results.Bytes(Png, "image/png"));
        // A known video ID gets only a few fixed placeholder bytes labelled video/mp4, not a
        // playable video. Any name that matches no configured video gives 404.
        app.MapGet(prefix + "/video/{name}", (string name) => st.S.Videos.Values.SelectMany(v => v).Any(v => $"{v.ID}.mp4" == name)
            ? Results.Bytes(Encoding.ASCII.GetBytes("\0\0\0\x18" + "ftypmp42stand-in video"), "video/mp4") : Results.NotFound());
    }

    /// <summary>A list of lines, or the sentence for none.</summary>
    static string Items(IEnumerable<string> lines, string none) =>
        lines?.ToList() is { Count: > 0 } l ? "<ul>" + string.Concat(l.Select(x => $"<li>{E(x)}</li>")) + "</ul>" : $"<p>{E(none)}</p>";

    /// <summary>A file with Content-Length and Content-Disposition: attachment; filename="..." (the support page reads the name from it).</summary>
    static IResult File(byte[] content, string name, string type = "application/pdf") => Results.File(content, type, name);

    internal static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
}
