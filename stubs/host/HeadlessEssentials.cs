// The headless host that plays the phone for the app on net10.0: Essentials stand-ins (preferences, device, browser, launcher, map).
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;

namespace Headless;

/// <summary>IPreferences backed by one JSON file: { sharedName: { key: "invariant string" } }.</summary>
public sealed class FilePreferences(string path) : IPreferences
{
    private readonly object _lock = new();
    private Dictionary<string, Dictionary<string, string>> Load() =>
        File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path)) : new();
    private void Save(Dictionary<string, Dictionary<string, string>> d) => File.WriteAllText(path, JsonSerializer.Serialize(d, new JsonSerializerOptions { WriteIndented = true }));
    private static string S(string sharedName) => sharedName ?? "";

    public bool ContainsKey(string key, string sharedName = null) { lock (_lock) return Load().TryGetValue(S(sharedName), out var s) && s.ContainsKey(key); }
    public void Remove(string key, string sharedName = null) { lock (_lock) { var d = Load(); if (d.TryGetValue(S(sharedName), out var s) && s.Remove(key)) Save(d); } }
    public void Clear(string sharedName = null) { lock (_lock) { var d = Load(); if (d.Remove(S(sharedName))) Save(d); } }

    /// <summary>
    /// Values of any type are stored here as invariant text. MAUI's Preferences instead throw
    /// NotSupportedException for types outside their supported primitives, strings and dates.
    /// </summary>
    public void Set<T>(string key, T value, string sharedName = null)
    {
        lock (_lock)
        {
            var d = Load();
            if (!d.TryGetValue(S(sharedName), out var s)) d[S(sharedName)] = s = new();
            if (value == null) s.Remove(key);    // MAUI removes the key when the value is null
            else s[key] = value switch
            {
                DateTime dt => dt.ToBinary().ToString(CultureInfo.InvariantCulture),   // as MAUI stores it
                DateTimeOffset dto => dto.ToString("O", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString(),
            };
            Save(d);
        }
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        lock (_lock)
        {
            if (!Load().TryGetValue(S(sharedName), out var s) || !s.TryGetValue(key, out var v)) return defaultValue;
            object r = typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(v, CultureInfo.InvariantCulture))
                     : typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(v, CultureInfo.InvariantCulture)
                     : Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
            return (T)r;
        }
    }
}

/// <summary>The app's identity, as its project file gives it (ApplicationId, ApplicationTitle, ApplicationDisplayVersion,
/// which src/mobile.csproj writes into the app's assembly).</summary>
public sealed class HeadlessAppInfo : IAppInfo
{
    private static string Of(string key) => typeof(com.albedex.velmevex.mobile.App).Assembly
        .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;
    public string PackageName { get; } = Of("ApplicationId");
    public string Name { get; } = Of("ApplicationTitle");
    public string VersionString { get; } = Of("ApplicationDisplayVersion");
    public Version Version => Version.Parse(VersionString);
    public string BuildString => VersionString;
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    public void ShowSettingsUI() => Console.WriteLine("[settings] app settings");
}

public sealed class HeadlessDeviceInfo : IDeviceInfo   // an Android phone
{
    /// <summary>
    /// These are fixed values for an Android 14 phone. MAUI's DeviceInfo reads them from the device
    /// it runs on.
    /// </summary>
    public string Model => "Pixel 7";
    public string Manufacturer => "Google";
    public string Name => "headless-phone";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;   // FlyoutPage reads it
    public DeviceType DeviceType => DeviceType.Virtual;
}

public sealed class HeadlessDeviceDisplay : IDeviceDisplay   // FlyoutPage subscribes to MainDisplayInfoChanged
{
    public bool KeepScreenOn { get; set; }
    /// <summary>
    /// The display is fixed at 1080x2400 portrait. MAUI's DeviceDisplay reports the real screen.
    /// </summary>
    public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    /// <summary>
    /// Adding a handler does nothing, so this event never fires. MAUI's DeviceDisplay raises it
    /// when the display rotates or changes.
    /// </summary>
    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
}

public sealed class HeadlessFileSystem(string root) : IFileSystem
{
    public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(root, "cache")).FullName;
    public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(root, "files")).FullName;
    public Task<Stream> OpenAppPackageFileAsync(string f) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(root, "package", f)));
    public Task<bool> AppPackageFileExistsAsync(string f) => Task.FromResult(File.Exists(Path.Combine(root, "package", f)));
}

/// <summary>The phone's other apps: the browser (prints the URL and fetches it, so the server sees the visit),
/// the file/URL launcher and the maps app (they print what they were given).</summary>
public sealed class PrintingApps : IBrowser, ILauncher, IMap
{
    private static readonly HttpClient Http = new();

    /// <summary>
    /// Fetches the page with an HTTP GET and always returns true. MAUI's Browser hands the URI to a
    /// browser app.
    /// </summary>
    public async Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        var url = uri.OriginalString;
        if (!url.StartsWith("http://") && !url.StartsWith("https://")) { Console.WriteLine($"[browser] {url}"); return true; }
        try
        {
            using var resp = await Http.GetAsync(uri);
            Console.WriteLine($"[browser] {url} -> {(int)resp.StatusCode}");
        }
        catch (Exception ex) { Console.WriteLine($"[browser] {url} -> failed: {ex.Message}"); }
        return true;
    }

    private Task<bool> Launch(string what) { Console.WriteLine("[launcher] " + what); return Task.FromResult(true); }
    /// <summary>
    /// Always true. MAUI's Launcher asks Android whether any app can handle the URI.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) => Launch(uri.OriginalString);
    public Task<bool> TryOpenAsync(Uri uri) => Launch(uri.OriginalString);
    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        var path = request.File?.FullPath;
        return Launch($"file {path}" + (File.Exists(path) ? $" ({new FileInfo(path).Length} bytes)" : " (missing)"));
    }

    public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
    {
        Console.WriteLine(string.Create(CultureInfo.InvariantCulture, $"[map] {latitude},{longitude} {options?.Name}").TrimEnd());
        return Task.CompletedTask;
    }
    public Task OpenAsync(Placemark placemark, MapLaunchOptions options)
    {
        Console.WriteLine($"[map] {placemark?.Thoroughfare} {placemark?.Locality} {options?.Name}".TrimEnd());
        return Task.CompletedTask;
    }
    public async Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options) { await OpenAsync(latitude, longitude, options); return true; }
    public async Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options) { await OpenAsync(placemark, options); return true; }
}

/// <summary>Named font sizes (Device.GetNamedSize, FontSize="Large" in XAML) come from a DependencyService on each platform.</summary>
#pragma warning disable CS0612
public sealed class HeadlessNamedSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {   // Android values
        NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
        NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24,
        NamedSize.Subtitle => 16, _ => 14,
    };
}
#pragma warning restore CS0612
