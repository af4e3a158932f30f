// Tests of the app's start (issue 2): the first screens a parent sees, in the headless host against the replacement server.
using Xunit;
using Xunit.Abstractions;

namespace Tests;

[CollectionDefinition(nameof(StartTests))]
public class StartCollection : ICollectionFixture<ServerFixture> { }

[Collection(nameof(StartTests))]
public class StartTests(ServerFixture server, ITestOutputHelper output)
{
    [Fact]
    public void StartShowsTheStartPanel_AccediOpensTheMunicipalitySearch()
    {
        using var phone = new HostSession(server, output);

        // a new phone first asks for the tracking consent; saving it leads to the login page
        if (phone.Show().Contains("PrivacyPolicy")) phone.Do("tap Salva e Continua");

        var start = phone.AssertShows("== LoginPage", "image #logoImage", "button #btnAccedi \"Accedi\"",
            "label #lblResetPassword \"Password dimenticata?\" (tappable)", "label #lblremoveAll \"Rimuovi dati locali\" (tappable)");
        Assert.DoesNotContain("#eCity", start);

        phone.Do("tap Accedi");
        phone.AssertShows("== LoginPage", "Ricerca comune", "entry #eCity", "button #btnSearch \"Cerca\"", "list #lstCities");
    }
}
