/*
 * Launches the MAUI app on Android under the splash theme. The listed size, orientation and
 * UI-mode changes reach it without the activity being recreated.
 */
using Android.App;
using Android.Content.PM;

namespace com.albedex.velmevex.mobile.Platforms;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
public class MainActivity : MauiAppCompatActivity
{
}
