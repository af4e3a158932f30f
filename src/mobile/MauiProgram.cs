using Android.App;
using Android.Content;
using Android.Runtime;
using InAppViewer;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Maui.Platform;
using AndroidX.Core.Content;

#if __ANDROID__ || __IOS__
using CodeArt.MatomoTracking;
#endif
using CommunityToolkit.Maui;
using InAppViewer;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Maui.ApplicationModel;

namespace com.albedex.velmevex.mobile
{
	public static partial class MauiProgram
	{
		public static void StartMatomo()
		{
		}
	}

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
}
