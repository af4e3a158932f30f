// Rules the payments-area jobs rest on (issue 6): the recharges' sort key as the app
// decodes the server's lists, and the delegate form's date and linked users.
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using Newtonsoft.Json.Linq;
using Xunit;
using Xunit.Abstractions;

namespace Tests;

[CollectionDefinition(nameof(PaymentsRulesTests))]
public class PaymentsRulesCollection : ICollectionFixture<ServerFixture> { }

/// <summary>
/// Every test here shares one ServerFixture through the collection, and xUnit runs a collection's
/// tests one after another, so both theory cases see the server state the other leaves behind.
/// </summary>
[Collection(nameof(PaymentsRulesTests))]
public class PaymentsRulesTests(ServerFixture server, ITestOutputHelper output)
{
    /// <summary>
    /// The defaults sign in as the account most tests use. Get's token also carries the city code,
    /// which Post's two-argument Token call leaves out.
    /// </summary>
    string Get(string path, string user = "100234", string pwd = "Pasta2024!", string city = "1001") =>
        server.Api(path, ServerFixture.Token(user, pwd, city));

    string Post(string path, Dictionary<string, string> form, string user, string pwd) =>
        server.Api(path, ServerFixture.Token(user, pwd), form);

    [Fact]
    public void Recharges_SortKeyIsTheShownDate_ServicesAreTheFilterValues()
    {
        var request = new HTTPGetRicariche();
        Assert.True(request.DecodeResponse(Get("GetRicariche")));
        Assert.Equal(5, request.Recharges.Count);
        // Date must be DataDate printed as dd/MM/yyyy. The quoted slashes stay literal whatever
        // date separator the current culture uses.
        Assert.All(request.Recharges, r => Assert.Equal(r.Date, r.DataDate.ToString("dd'/'MM'/'yyyy")));
        // Distinct followed by Order turns the services into a sorted set, so the check ignores
        // both row order and repeated services.
        Assert.Equal(new[] { "Refezione", "Trasporto" }, request.Recharges.Select(r => r.Service).Distinct().Order());
    }

    /// <summary>The form keeps the birth date as yyyy-MM-dd and sends every associated user, flagging the ticked ones:
    /// the server links only those, on that date.</summary>
    [Theory]
    [InlineData("100250")]
    [InlineData("100250,100251")]
    public void DelegateForm_DateAndTickedUsersReachTheServer(string ticked)
    {
        // The tax code's last digit is the ticked string's length mod 10: 6 for one id, 3 for two.
        // Both users are always sent, and UtenteFlaggato holds the id only when that user is
        // ticked.
        var form = new DelegatoAccesso
        {
            Nome = "Ugo", Cognome = "D’Amico", CodiceFiscale = "DMCUGO60A01F205" + ticked.Length % 10, DataNascita = "1960-01-02", Sesso = "M",
            ProvinciaNascita = "MI", CittaNascita = "MONZA",
            UtentidaAssociareDelegato = new[] { "100250", "100251" }.Select(u => new UtenteAssociatoDelegatoRequest
                { IdUtente = int.Parse(u), UtenteFlaggato = ticked.Split(',').Contains(u) ? u : null }).ToList()
        };
        var sent = ((URLRequest)new HTTPAddDelegatoAccesso { Delegato = form }.Prepare()).Parameters;
        // Prepare must turn the yyyy-MM-dd date into 02/01/1960 and the typographic apostrophe in
        // the surname into a plain one.
        Assert.Equal(("02/01/1960", "D'Amico"), (sent["DataNascita"], sent["Cognome"]));
        Assert.Contains("Ugo", Post("AddDelegatoAccesso", sent, "100250", "Consulta2024!"));

        var list = new HTTPGetDelegatiAccesso();
        list.DecodeResponse(Get("GetDelegatiAccesso", "100250", "Consulta2024!"));
        // Single fails on zero or several matches, so the delegate has to be removed at the end
        // before the next case adds one with the same name.
        var added = list.Delegates.Single(d => d.Nome == "Ugo");
        var detail = JObject.Parse(Get("GetDetailDelegatoAccesso/" + added.Id, "100250", "Consulta2024!"));
        // The server hands the date back as yyyy-MM-dd and links only the ticked ids, joined in
        // the same order as the ticked string.
        Assert.Equal(("1960-01-02", ticked), ((string)detail["DataNascita"], string.Join(",", detail["UtentiAssociatiADelegato"].Select(u => (string)u["IdUtente"]))));

        var remove = ((URLRequest)new HTTPRemoveDelegatoAccesso { Delegato = added }.Prepare()).Parameters;
        Assert.Equal("02/01/1960", remove["DataNascita"]);
        Assert.Contains("eliminato", Post("RemoveDelegatoAccesso", remove, "100250", "Consulta2024!"));
    }
}
