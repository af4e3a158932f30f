#if ANDROID
using Android.App;
using Android.Content;
using Android.Runtime;
using Microsoft.Maui.Platform;
using AndroidX.Core.Content;
#endif
using CodeArt.MatomoTracking;
using CodeArt.MatomoTracking.Interfaces;
using com.albedex.velmevex.mobile.Logs;
using com.albedex.velmevex.mobile.Logs.Entities;
using com.albedex.velmevex.mobile.Platforms;
using com.albedex.velmevex.Services;
using Microsoft.Maui.ApplicationModel;

namespace com.albedex.velmevex.mobile
{
	public static partial class MauiProgram
	{
		public static MauiApp CreateMauiApp() => CreateMauiApp(null);

		/// <summary>
		/// configurePlatform, when given: registrations of the platform the app runs on, added before
		/// the app is built.
		/// </summary>
		public static MauiApp CreateMauiApp(Action<MauiAppBuilder> configurePlatform)
		{
			var builder = MauiApp.CreateBuilder();
			builder.UseMauiApp<App>();
#if ANDROID
			builder.UseMauiMaps();
#endif

			builder.Services.AddSingleton<ICheckNFCAvailable, CheckNFCAvailableService>();
			builder.Services.AddTransient<ICieID, CieIDService>();
			builder.Services.AddSingleton<IAccessFile, AccessFileImplementService>();
			builder.Services.AddSingleton<IMatomoTracker, RecordingMatomoTracker>();
			builder.Services.AddTransient<LogUserSession>();

			configurePlatform?.Invoke(builder);
			var app = builder.Build();

			HonestlyticsManager.InitializeServices(app.Services);
			HonestlyticsManager.InitializeData(DeviceInfo.Platform.ToString(), DeviceInfo.VersionString, AppInfo.Name, AppInfo.VersionString,
				System.Globalization.CultureInfo.CurrentUICulture.Name,
				$"{DeviceDisplay.MainDisplayInfo.Width}x{DeviceDisplay.MainDisplayInfo.Height}", DeviceInfo.Idiom.ToString());
			return app;
		}

		public static void StartMatomo()
		{
			App.MatomoAvailable = true;
			HonestlyticsManager.InitializeNewSession();
		}
	}

#if ANDROID

[Activity(Exported = true)]
[IntentFilter(new[] { Intent.ActionView },
    Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
    DataScheme = "velmevexv5")]
public class ReceiveActivity : AndroidX.AppCompat.App.AppCompatActivity
{
    protected override void OnCreate(global::Android.OS.Bundle bundle)
    { 
        
        base.OnCreate(bundle);
        var id = Intent.DataString;
         ((App)Microsoft.Maui.Controls.Application.Current).ParseAndPerformNavigation(id);
        Finish();
        return;
     }
    protected override void OnNewIntent(global::Android.Content.Intent intent)
    {
        base.OnNewIntent(intent);
    }
}
[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'AppCompatDelegate.DefaultNightMode' is unsupported on: 'iOS', 'maccatalyst', 'tvOS'
        AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo;
#pragma warning restore CA1416
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();

    
}

public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant

{
}
#endif
}
