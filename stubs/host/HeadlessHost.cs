// The headless host that plays the phone for the app on net10.0: registrations, start-up, dialogs, error reports.
using System.Reflection;
using CodeArt.MatomoTracking;
using CodeArt.MatomoTracking.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Platform;

namespace Headless;

/// <summary>A dialog raised by DisplayAlert / DisplayActionSheet / DisplayPromptAsync, waiting for an answer.</summary>
public sealed class Dialog
{
    public string Kind, Title, Message;
    public string[] Buttons;           // what the user can answer
    internal Action<string> Complete;  // a button text, or the typed text for a prompt, or null = cancel
    public override string ToString() =>
        ($"[{Kind}] {Title}" + (Message != null ? ": " + Message : "") + $" ({string.Join(" | ", Buttons.Where(b => b != null))})").ReplaceLineEndings(" ");
}

/// <summary>Plays the phone platform's part: UI thread, stub handlers, Essentials stand-ins, dialogs, web view loading.</summary>
public sealed class HeadlessHost
{
    public static HeadlessHost Current { get; private set; }

    public HeadlessDispatcher Dispatcher { get; }
    public PrintingApps Apps { get; } = new();
    public List<Dialog> Dialogs { get; } = new();
    public WebViewFollower Web { get; }
    public Application App { get; private set; }
    public Window Window { get; private set; }
    public IMauiContext WindowContext { get; private set; }
    public string DataDir { get; }

    public HeadlessHost(string dataDir)
    {
        Current = this;
        DataDir = Directory.CreateDirectory(dataDir).FullName;
        Dispatcher = new HeadlessDispatcher();
        DispatcherProvider.SetCurrent(Dispatcher);   // before Build: MAUI's ApplicationDispatcher + MainThread bridge pick it up
        Web = new WebViewFollower();
        TaskScheduler.UnobservedTaskException += (_, e) => { Report(e.Exception); e.SetObserved(); };
    }

    /// <summary>The platform's registrations, added by MauiProgram.CreateMauiApp just before Build.</summary>
    public void Configure(MauiAppBuilder builder)
    {
        var s = builder.Services;
        s.AddSingleton<IMauiHandlersFactory>(sp => new StubHandlersFactory(sp.GetRequiredService<IMauiHandlersCollection>()));
        s.AddScoped<Microsoft.Maui.Animations.ITicker>(_ => new UiTicker(Dispatcher));
        // MAUI 10's EssentialsInitializer copies these into the static facades on Build()
        s.AddSingleton<IPreferences>(new FilePreferences(Path.Combine(DataDir, "preferences.json")));
        s.AddSingleton<IAppInfo>(new HeadlessAppInfo());
        s.AddSingleton<IDeviceInfo>(new HeadlessDeviceInfo());
        s.AddSingleton<IDeviceDisplay>(new HeadlessDeviceDisplay());
        s.AddSingleton<IFileSystem>(new HeadlessFileSystem(DataDir));
        s.AddSingleton<IBrowser>(Apps);
        s.AddSingleton<ILauncher>(Apps);
        s.AddSingleton<IMap>(Apps);
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new HeadlessNamedSizes());
        // dialogs: MAUI 10's AlertManager looks these keyed delegates up in the window's services
        s.AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>("Microsoft.Maui.Controls.DisplayAlert",
            async (page, a) => await Ask("alert", a.Title, a.Message, a.Accept == null ? new[] { a.Cancel } : new[] { a.Accept, a.Cancel }) is { } r && r == a.Accept);
        s.AddKeyedSingleton<Func<Page, ActionSheetArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayActionSheet",
            (page, a) => Ask("sheet", a.Title, null, a.Buttons.Append(a.Destruction).Append(a.Cancel).Where(b => b != null).ToArray()));
        s.AddKeyedSingleton<Func<Page, PromptArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayPrompt",
            (page, a) => Ask("prompt", a.Title, a.Message, new[] { a.Accept, a.Cancel }));
    }

    private Task<string> Ask(string kind, string title, string message, string[] buttons)
    {
        var tcs = new TaskCompletionSource<string>();
        var d = new Dialog { Kind = kind, Title = title, Message = message, Buttons = buttons };
        d.Complete = a => { Dialogs.Remove(d); tcs.TrySetResult(a); };
        Dialogs.Add(d);
        Console.WriteLine(d);
        return tcs.Task;
    }

    /// <summary>What MauiApplication does at launch, minus the native parts.</summary>
    public void Start(MauiApp mauiApp)
    {
        if (mauiApp.Services.GetService<IMatomoTracker>() is RecordingMatomoTracker tracker)
            tracker.Tracked += hit => Console.WriteLine($"[tracker] {hit.ActionName} {hit.Url}");
        var rootContext = new MauiContext(mauiApp.Services);
        App = (Application)mauiApp.Services.GetRequiredService<IApplication>();
        App.ToHandler(rootContext);

        var scope = mauiApp.Services.CreateScope();   // MakeWindowScope
        WindowContext = new MauiContext(scope.ServiceProvider);
        foreach (var init in scope.ServiceProvider.GetServices<IMauiInitializeScopedService>()) init.Initialize(scope.ServiceProvider);

        Window = (Window)((IApplication)App).CreateWindow(new ActivationState(WindowContext));
        Window.ToHandler(WindowContext);
        // Like a phone, make the native view (handler) of an element just after it is attached to the window.
        Window.DescendantAdded += (_, e) => Dispatcher.Dispatch(() => { if (IsShown(e.Element)) EnsureHandlers(e.Element); });
        EnsureHandlers(Window.Page);
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();   // -> Page.SendAppearing
        Dispatcher.RunUntilIdle();
    }

    private bool IsShown(Element e) { while (e != null && e != Window) e = e.Parent; return e != null; }

    public void EnsureHandlers(Element e)
    {
        if (e == null) return;
        if (e is VisualElement ve && ve.Handler == null) ve.ToHandler(WindowContext);
        foreach (var c in ((IElementController)e).LogicalChildren) EnsureHandlers(c);
    }

    internal void OnWebViewSource(IWebView webView) => Web.OnSource(webView);

    /// <summary>An exception from app code that a phone would show as a crash: one line, then the first frames.</summary>
    public static void Report(Exception ex)
    {
        while (ex is TargetInvocationException or AggregateException && ex.InnerException != null) ex = ex.InnerException;
        Console.WriteLine($"[error] {ex.GetType().Name}: {ex.Message}".ReplaceLineEndings(" "));
        foreach (var frame in (ex.StackTrace ?? "").Split('\n').Take(6)) if (frame.Trim().Length > 0) Console.WriteLine("    " + frame.Trim());
    }
}
