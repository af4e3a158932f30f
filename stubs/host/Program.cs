// The headless host that plays the phone for the app on net10.0: command line, start-up and the command loop.
// Usage: host [--server URL] [--data DIR] [--no-nfc] [--culture it-IT] [--echo]; then commands on stdin, one a line (see TextDriver.Help).
// After each command it prints what happened, then a marker line: "> ok" or "> error: MESSAGE".
using System.Globalization;
using com.albedex.velmevex.Core;
using com.albedex.velmevex.mobile;
using com.albedex.velmevex.mobile.Platforms;
using Headless;

string server = "http://127.0.0.1:5080/", data = null, culture = "it-IT";
bool echo = false;
for (int i = 0; i < args.Length; i++)
    switch (args[i])
    {
        case "--server": server = args[++i]; break;
        case "--data": data = args[++i]; break;
        case "--no-nfc": CheckNFCAvailableService.DeviceHasNfc = false; break;
        case "--echo": echo = true; break;
        case "--culture": culture = args[++i]; break;
        default: Console.WriteLine($"> error: unknown option {args[i]}"); return 2;
    }
if (!server.EndsWith('/')) server += "/";
data = Directory.CreateDirectory(data ?? Path.Combine(Path.GetTempPath(), "velmevex-phone-" + Guid.NewGuid().ToString("N")[..8])).FullName;

// the phone's storage: app data (database), settings, temp files and downloads all live in the data folder
Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", data);
Environment.SetEnvironmentVariable("TMPDIR", Directory.CreateDirectory(Path.Combine(data, "tmp")).FullName);   // "Rimuovi dati locali" empties it
AccessFileImplementService.DownloadsFolder = Path.Combine(data, "Downloads");
// an Italian phone: dates, numbers and currency as the phone's locale formats them
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture =
    CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(culture);
EndPointManager.URL = server + "api/v5/";
EndPointManager.URLDEMO = server + "demo/api/v5/";
Console.WriteLine($"[host] server {server} data {data}");

var host = new HeadlessHost(data);
try
{
    host.Start(MauiProgram.CreateMauiApp(host.Configure));
}
catch (Exception ex)
{
    HeadlessHost.Report(ex);
    Console.WriteLine("> error: the app did not start");
    return 1;
}
Console.WriteLine("> ok");

var driver = new TextDriver(host);
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith('#')) continue;
    if (echo) Console.WriteLine("< " + line);
    if (line == "quit") { Console.WriteLine("> ok"); break; }
    string marker = "> ok";
    try { driver.Execute(line); }
    catch (DriverException ex) { marker = "> error: " + ex.Message; }
    catch (Exception ex) { HeadlessHost.Report(ex); }   // thrown by the app's own handler
    host.Dispatcher.RunUntilIdle();
    Console.WriteLine(marker);
}
return 0;
