// Stand-in for the meal-service backend: the in-memory data and rules (accounts, tokens, presences, delegates, statements) of the replacement server.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MealServer;

public class City
{
    public string Code, Name, ApiKey, IdentityKind, CieIdentity, Sezione730Message;
    public int DataBaseID;
    public bool CredenzialiAbilitate, AbilitaAggiuntaDelegati, AbilitaMenuDelegati, Iscrizione, Sezione730, Welfare, IsPagoPa, Support, NuovaIscrizioneInterna, RinnoviIscrizione;
    public List<IdPConf> IdPs = new();
}
public class IdPConf { public string Key, Nome, Identity, Refuse; public bool NoImage; }
public class Person
{
    public string Code, City, Nome, Cognome, CodiceFiscale, DataNascita, Sesso, ProvinciaNascita, CittaNascita, Email;
}
public class Payer : Person { public string Indirizzo, CAP, Citta, Cellulare; }
public class ServiceConf { public string Code, Name, Importo, QuotaFissa, Addebito; public double Saldo; }
public class User : Person
{
    public string Payer, Password, Stato, StatoDescrizione, Mode, TipoGestione, Scuola, Classe, CodiceCircolo, CodiceScuola, CodiceClasse, CodiceDieta, Dieta, Days, NuovaIscrizioneMessage, VersioneAppRichiesta;
    public bool PrenotaBianco, PolicySubscribed, NuovaIscrizione, MenuByDiet;
    public int PasswordExpiresInDays;
    public DateTime PasswordExpiry;
    public List<ServiceConf> Services = new();
    public bool ServesOn(DateTime d)
    {
        var key = new[] { "DO", "LU", "MA", "ME", "GI", "VE", "SA" }[(int)d.DayOfWeek];
        return (Days ?? "").Split(',').Select(x => x.Trim()).Contains(key);
    }
}
public class Identity { public string Id, Kind, City, Payer, FullName, Pin; }
public class DayRule { public string User, Tipo; public bool Bianco; public int ServiceDaysFromToday; }
public class PresenceRules { public List<DayRule> Closures = new(), Records = new(); }
public class DateRule
{
    public int? DaysAgo, YearOffset, Month, Day;
    public DateTime Date(DateTime today) => DaysAgo.HasValue ? today.AddDays(-DaysAgo.Value).AddHours(10.5)
        : new DateTime(today.Year + (YearOffset ?? 0), Month ?? 1, Day ?? 1, 10, 30, 0);
}
public class Recharge : DateRule { public string User, Service, Negozio; public double Importo; public DateTime At; }
public class Invoice : DateRule { public string User; public int Numero, Meals; public bool Paid; public double Price; public DateTime Issued; }
public class AccessDelegate : Person { public int Id; public string Payer; public List<int> Users = new(); }
public class NewsConf : DateRule { public int ID; public string City, Title, Text, Author; }
public class CommConf : DateRule { public int ID; public string City, Subject, Text; }
public class Merchant { public string City, Codice, Descrizione, Indirizzo, CAP, Citta, Provincia; public double GPSLat, GPSLong; }
public class VideoConf { public int ID; public string Nome, Descrizione, Area, Dettaglio; }
public class Ticket { public int Id; public string User, Oggetto, Stato, Allegato, Risposta; }
public class AllergenConf { public int Id; public string Name, Image; }
public class Ingredient { public int Id; public string Name, Image; public double Grams, KCal, Carboidrats; }
public class Dish { public int Id; public string Name, Image, Recipe; public List<int> Allergens = new(); public List<Ingredient> Ingredients = new(); }
public class MenuConf { public string Diet; public int WeekDay; public List<int> Dishes = new(); }
public class Constraints { public string Text; public int MinLenght, MaxLenght, ValidityDays; public bool NumberRequired, SpecialCharRequired, UpperCaseRequired, LowerCaseRequired; }

public class Seed
{
    public Constraints PasswordConstraints;
    public List<City> Cities = new();
    public List<Payer> Payers = new();
    public List<User> Users = new();
    public List<Identity> Identities = new();
    public PresenceRules Presences = new();
    public List<Recharge> Recharges = new();
    public List<Invoice> Invoices = new();
    public List<AccessDelegate> Delegates = new();
    public Dictionary<string, List<string>> Provinces = new();
    public List<NewsConf> News = new();
    public List<CommConf> Communications = new();
    public List<Merchant> Merchants = new();
    public Dictionary<string, List<VideoConf>> Videos = new();
    public List<Ticket> Tickets = new();
    public int SchoolYearsBack;
    public List<AllergenConf> Allergens = new();
    public List<Dish> Dishes = new();
    public List<MenuConf> Menus = new();
}

/// <summary>A presence record: P R C N are day records (one per day), S and A mark suspension from/until a day.</summary>
public class Presence { public string User, Tipo, Base; public DateTime Day, Inserted; public bool Bianco; }

/// <summary>Who is behind a bearer token.</summary>
public class Principal { public User User; public Payer Payer; public City City; public Identity Identity; public string Source, Token; }

public class SpidSession { public string IdentityId, UserCode; }
public class StoredFile { public byte[] Content; public string ContentType, FileName; }
public class CieSession { public string City; public bool Iscriviti; public string Code; }

public class Store
{
    public readonly Seed S;
    public readonly string Name;
    public readonly DateTime Today = DateTime.Today;
    public readonly List<Presence> Presences = new();
    readonly Dictionary<string, SpidSession> sessions = new();   // digital-identity tokens
    public readonly Dictionary<string, string> Samls = new();      // enrolment saml -> identity id
    public readonly Dictionary<string, CieSession> CieSessions = new();
    public readonly Dictionary<string, StoredFile> Files = new();
    public readonly object Lock = new();
    int nextDelegateId = 100;

    public Store(string seedPath, string name)
    {
        Name = name;
        S = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedPath));
        foreach (var u in S.Users) u.PasswordExpiry = Today.AddDays(u.PasswordExpiresInDays);
        foreach (var r in S.Recharges) r.At = r.Date(Today);
        foreach (var i in S.Invoices) i.Issued = i.Date(Today).Date;
        foreach (var d in S.Delegates) d.City = Payer(d.Payer)?.City;
        if (S.Delegates.Count > 0) nextDelegateId = Math.Max(nextDelegateId, S.Delegates.Max(d => d.Id) + 1);
        GeneratePresences();
    }

    // ---------------- look-ups ----------------
    public City City(string code) => S.Cities.FirstOrDefault(c => c.Code == code || c.DataBaseID.ToString() == code);
    public Payer Payer(string code) => S.Payers.FirstOrDefault(p => p.Code == code);
    public User User(string city, string code) => S.Users.FirstOrDefault(u => u.City == city && u.Code == code);
    public Identity Identity(string id) => S.Identities.FirstOrDefault(i => i.Id == id);
    public List<User> UsersOf(string payer) => S.Users.Where(u => u.Payer == payer).ToList();

    public static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? ""));
    public static string NewId(int bytes = 12) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
    public static string CredentialsToken(User u) => B64($"{u.Code}|{u.Password}|{u.City}|COMAPP");

    // ---------------- tokens ----------------
    /// <summary>Resolves a bearer: a credentials token (checked against the stored password) or a digital-identity token issued here.</summary>
    public Principal Resolve(string token, out string error)
    {
        error = "Sessione non valida: effettua di nuovo l'accesso";
        if (string.IsNullOrWhiteSpace(token)) { error = "Token mancante"; return null; }
        token = token.Trim().Replace(' ', '+');   // a raw Base64 token in a query string turns '+' into ' '
        lock (Lock)
        {
            if (sessions.TryGetValue(token, out var s))
            {
                var id = Identity(s.IdentityId);
                var payer = Payer(id.Payer);
                var user = User(payer.City, s.UserCode);
                if (user == null) return null;
                return new Principal { User = user, Payer = payer, City = City(user.City), Identity = id, Source = "SPIDAPP", Token = token };
            }
        }
        string plain;
        try { plain = Encoding.UTF8.GetString(Convert.FromBase64String(token)); } catch { return null; }
        var parts = plain.Split('|');
        if (parts.Length != 4 || parts[3] != "COMAPP") return null;
        var city = City(parts[2]);
        if (city == null) { error = "Comune non riconosciuto"; return null; }
        if (!city.CredenzialiAbilitate) { error = "L'accesso con credenziali non è abilitato per questo comune"; return null; }
        var u = User(city.Code, parts[0]);
        if (u == null || u.Password != parts[1]) { error = "Codice utente o password non corretti"; return null; }
        return new Principal { User = u, Payer = Payer(u.Payer), City = city, Source = "COMAPP", Token = token };
    }

    /// <summary>A digital-identity token for the identity, acting as one of its payer's users (the first one by default).</summary>
    public string IssueSpidToken(Identity id, string userCode)
    {
        lock (Lock)
        {
            var existing = sessions.FirstOrDefault(kv => kv.Key.StartsWith("u") && kv.Value.IdentityId == id.Id && kv.Value.UserCode == userCode).Key;
            if (existing != null) return existing;
            var tok = "u" + NewId(16);   // hex only: never contains "error", URL-safe
            sessions[tok] = new SpidSession { IdentityId = id.Id, UserCode = userCode };
            return tok;
        }
    }
    public string IssueLoginToken(Identity id)
    {
        var tok = "sp" + NewId(16);
        lock (Lock) sessions[tok] = new SpidSession { IdentityId = id.Id, UserCode = UsersOf(id.Payer).FirstOrDefault()?.Code };
        return tok;
    }
    public string IssueSaml(Identity id)
    {
        var saml = "saml" + NewId(16);
        lock (Lock) Samls[saml] = id.Id;
        return saml;
    }

    /// <summary>Token of a linked user for the list of associated users: credentials format for a credentials session.</summary>
    public string TokenFor(Principal p, User linked) => p.Identity == null ? CredentialsToken(linked) : IssueSpidToken(p.Identity, linked.Code);

    // ---------------- passwords ----------------
    public List<string> CheckPasswordRules(string pwd)
    {
        var c = S.PasswordConstraints; var errs = new List<string>();
        pwd ??= "";
        if (pwd.Length < c.MinLenght || pwd.Length > c.MaxLenght) errs.Add($"la lunghezza deve essere tra {c.MinLenght} e {c.MaxLenght} caratteri");
        if (c.NumberRequired && !pwd.Any(char.IsDigit)) errs.Add("serve almeno un numero");
        if (c.UpperCaseRequired && !pwd.Any(char.IsUpper)) errs.Add("serve almeno una lettera maiuscola");
        if (c.LowerCaseRequired && !pwd.Any(char.IsLower)) errs.Add("serve almeno una lettera minuscola");
        if (c.SpecialCharRequired && !pwd.Any(ch => !char.IsLetterOrDigit(ch) && !char.IsWhiteSpace(ch))) errs.Add("serve almeno un carattere speciale");
        if (pwd.Contains('|')) errs.Add("il carattere | non è ammesso");
        return errs;
    }

    // ---------------- presences ----------------
    public static DateTime NthWeekday(DateTime today, int n)
    {
        var d = today;
        while (d.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday) d = d.AddDays(1);
        int step = n >= 0 ? 1 : -1;
        for (int i = 0; i != n; i += step)
        {
            do d = d.AddDays(step); while (d.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday);
        }
        return d;
    }

    void GeneratePresences()
    {
        var from = new DateTime(Today.Year, Today.Month, 1).AddMonths(-1);
        var to = new DateTime(Today.Year, Today.Month, 1).AddMonths(2).AddDays(-1);
        var closures = S.Presences.Closures.ToDictionary(c => NthWeekday(Today, c.ServiceDaysFromToday), c => c.Tipo);
        foreach (var u in S.Users)
        {
            for (var d = from; d <= to; d = d.AddDays(1))
            {
                if (!u.ServesOn(d)) continue;
                var tipo = closures.TryGetValue(d, out var t) ? t : "P";
                Presences.Add(new Presence { User = u.Code, Day = d, Tipo = tipo, Base = tipo, Inserted = from.AddDays(-10).AddHours(8) });
            }
        }
        foreach (var r in S.Presences.Records)
        {
            var day = NthWeekday(Today, r.ServiceDaysFromToday);
            var ins = day.AddDays(-1).AddHours(18);
            if (r.Tipo is "S" or "A")
                Presences.Add(new Presence { User = r.User, Day = day, Tipo = r.Tipo, Inserted = ins });
            else
            {
                var rec = DayRecord(r.User, day, true);
                rec.Tipo = r.Tipo; rec.Bianco = r.Bianco; rec.Inserted = ins;
            }
        }
    }

    public Presence DayRecord(string user, DateTime day, bool create)
    {
        var rec = Presences.FirstOrDefault(p => p.User == user && p.Day == day.Date && p.Tipo is not ("S" or "A"));
        if (rec == null && create)
        {
            rec = new Presence { User = user, Day = day.Date, Tipo = "P", Base = "P", Inserted = DateTime.Now };
            Presences.Add(rec);
        }
        return rec;
    }

    public bool IsSuspended(string user, DateTime day)
    {
        var last = Presences.Where(p => p.User == user && p.Tipo is "S" or "A" && p.Day <= day.Date)
            .OrderBy(p => p.Day).ThenBy(p => p.Inserted).LastOrDefault();
        return last?.Tipo == "S";
    }

    public List<Presence> Movements(string user, DateTime dal, DateTime al)
    {
        lock (Lock)
            return Presences.Where(p => p.User == user && ((p.Tipo is "S" or "A" && p.Day <= al) || (p.Day >= dal && p.Day <= al)))
                .OrderBy(p => p.Day).ThenBy(p => p.Inserted).ToList();
    }

    /// <summary>Today's record for the dashboard: S while suspended, else the stored day record or a plain P.</summary>
    public Presence TodayRecord(User u)
    {
        lock (Lock)
        {
            if (IsSuspended(u.Code, Today)) return new Presence { User = u.Code, Day = Today, Tipo = "S", Inserted = DateTime.Now };
            return DayRecord(u.Code, Today, false) ?? new Presence { User = u.Code, Day = Today, Tipo = "P", Inserted = Today };
        }
    }

    /// <summary>PostDisdetta: returns null on success or the refusal message.</summary>
    public string ApplyCausale(User u, DateTime day, string causale)
    {
        causale = (causale ?? "").Trim().ToLowerInvariant();
        if (u.Stato != "A") return (u.StatoDescrizione ?? "Utente non attivo") + ": nessuna modifica è consentita";
        if (u.Mode != "DISDETTA") return "L'utente è in modalità consultazione: le disdette non sono abilitate";
        if (day.Date < Today) return "Non è possibile modificare un giorno già trascorso";
        if (!u.ServesOn(day)) return "Il giorno selezionato non è un giorno di servizio";
        lock (Lock)
        {
            var rec = DayRecord(u.Code, day, true);
            if (rec.Tipo == "N") return "Il giorno selezionato è un giorno di chiusura senza prenotazione";
            bool suspended = IsSuspended(u.Code, day);
            var now = DateTime.Now;
            switch (causale)
            {
                case "d":
                    if (suspended) return "Il servizio è sospeso in questo giorno";
                    if (rec.Tipo == "R") return "Il pasto di questo giorno è già disdetto";
                    rec.Base = rec.Tipo; rec.Tipo = "R"; rec.Bianco = false; rec.Inserted = now; return null;
                case "x":
                    if (rec.Tipo != "R") return "Non c'è nessuna disdetta da annullare in questo giorno";
                    rec.Tipo = rec.Base is "P" or "C" ? rec.Base : "P"; rec.Bianco = false; rec.Inserted = now; return null;
                case "b":
                    if (!u.PrenotaBianco) return "La prenotazione del pasto in bianco non è abilitata";
                    if (suspended) return "Il servizio è sospeso in questo giorno";
                    if (rec.Tipo == "R") return rec.Bianco ? "Il pasto in bianco è già prenotato" : "Il pasto di questo giorno è disdetto";
                    rec.Base = rec.Tipo; rec.Tipo = "R"; rec.Bianco = true; rec.Inserted = now; return null;
                case "s":
                    if (suspended) return "Il servizio è già sospeso da questo giorno";
                    if (rec.Tipo == "R") return "Annulla prima la disdetta di questo giorno";
                    var a = Presences.FirstOrDefault(p => p.User == u.Code && p.Tipo == "A" && p.Day == day.Date);
                    if (a != null) Presences.Remove(a);
                    if (IsSuspended(u.Code, day)) return null;
                    Presences.Add(new Presence { User = u.Code, Day = day.Date, Tipo = "S", Inserted = now });
                    return null;
                case "a":
                    if (!suspended) return "Il servizio non è sospeso in questo giorno";
                    var s = Presences.FirstOrDefault(p => p.User == u.Code && p.Tipo == "S" && p.Day == day.Date);
                    if (s != null) Presences.Remove(s);
                    if (!IsSuspended(u.Code, day)) return null;
                    Presences.Add(new Presence { User = u.Code, Day = day.Date, Tipo = "A", Inserted = now });
                    return null;
                default:
                    return "Causale non riconosciuta";
            }
        }
    }

    // ---------------- delegates ----------------
    public AccessDelegate AddDelegate(string payer, AccessDelegate d)
    {
        lock (Lock) { d.Id = nextDelegateId++; d.Payer = payer; S.Delegates.Add(d); return d; }
    }

    // ---------------- payments and statements ----------------
    public record Payment(DateTime Date, string Description, double Amount);

    public List<Payment> Payments(User u, DateTime from, DateTime to)
    {
        var list = new List<Payment>();
        foreach (var r in S.Recharges.Where(r => r.User == u.Code && r.At.Date >= from.Date && r.At.Date <= to.Date))
            list.Add(new Payment(r.At, $"Ricarica {r.Service} - {r.Negozio}", r.Importo));
        foreach (var i in S.Invoices.Where(i => i.User == u.Code && i.Paid))
        {
            var paidOn = i.Issued.AddDays(10);
            if (paidOn >= from.Date && paidOn <= to.Date) list.Add(new Payment(paidOn, $"Fattura n. {i.Numero} ({Periodo(i)})", i.Meals * i.Price));
        }
        return list.OrderBy(p => p.Date).ToList();
    }

    public static string Periodo(Invoice i)
    {
        var m = i.Issued.AddMonths(-1);
        return CultureInfo.GetCultureInfo("it-IT").TextInfo.ToTitleCase(m.ToString("MMMM yyyy", CultureInfo.GetCultureInfo("it-IT")));
    }
    public static string Euro(double v) => v.ToString("0.00", CultureInfo.GetCultureInfo("it-IT"));

    public string SaveFile(string fileName, byte[] content, string type = "application/pdf")
    {
        var id = NewId(8);
        lock (Lock) Files[id] = new StoredFile { Content = content, ContentType = type, FileName = fileName };
        return id;
    }

    public List<string> SchoolYears()
    {
        int start = Today.Month >= 9 ? Today.Year : Today.Year - 1;
        return Enumerable.Range(0, S.SchoolYearsBack + 1).Select(k => $"{start - k}/{start - k + 1}").ToList();
    }

    // ---------------- dates ----------------
    static readonly string[] DateFormats = { "yyyy-MM-dd", "yyyy/MM/dd", "dd/MM/yyyy", "dd.MM.yyyy", "dd-MM-yyyy", "yyyy.MM.dd", "d/M/yyyy", "d.M.yyyy", "d-M-yyyy", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "dd/MM/yyyy HH:mm:ss" };
    public static DateTime? ParseDate(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        s = s.Trim();
        if (DateTime.TryParseExact(s, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d.Date;
        return null;
    }
    public static string D(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    public static string DT(DateTime d) => d.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
    public static string Ita(DateTime d) => d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
}

/// <summary>A tiny one-page PDF with lines of text (Helvetica, WinAnsi), enough for a viewer to open.</summary>
public static class Pdf
{
    public static byte[] Make(string title, IEnumerable<string> lines)
    {
        var all = new List<string> { title, "" }; all.AddRange(lines);
        var sb = new StringBuilder("BT /F1 11 Tf 50 800 Td 14 TL\n");
        foreach (var l in all.Take(52)) sb.Append('(').Append(Esc(l)).Append(") Tj T*\n");
        sb.Append("ET");
        var content = Latin(sb.ToString());
        var objs = new List<byte[]>
        {
            Latin("<< /Type /Catalog /Pages 2 0 R >>"),
            Latin("<< /Type /Pages /Kids [3 0 R] /Count 1 >>"),
            Latin("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>"),
            Concat(Latin($"<< /Length {content.Length} >>\nstream\n"), content, Latin("\nendstream")),
            Latin("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"),
        };
        using var ms = new MemoryStream();
        void W(byte[] b) => ms.Write(b, 0, b.Length);
        W(Latin("%PDF-1.4\n"));
        var offs = new List<long>();
        for (int i = 0; i < objs.Count; i++) { offs.Add(ms.Position); W(Latin($"{i + 1} 0 obj\n")); W(objs[i]); W(Latin("\nendobj\n")); }
        long xref = ms.Position;
        var x = new StringBuilder($"xref\n0 {objs.Count + 1}\n0000000000 65535 f \n");
        foreach (var o in offs) x.Append(o.ToString("D10")).Append(" 00000 n \n");
        x.Append($"trailer\n<< /Size {objs.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        W(Latin(x.ToString()));
        return ms.ToArray();
    }
    static string Esc(string s) => (s ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    static byte[] Latin(string s) => Encoding.Latin1.GetBytes(s);
    static byte[] Concat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();
}
