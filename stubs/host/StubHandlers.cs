// The headless host that plays the phone for the app on net10.0: stub handlers that stand in for the native views.
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Platform;

namespace Headless;

/// <summary>Handler for every IView (pages, layouts, controls). PlatformView is a plain object.</summary>
public sealed class StubViewHandler : ViewHandler<IView, object>
{
    public static readonly PropertyMapper<IView, StubViewHandler> Mapper = new()
    {
        // WebViewHandler.MapSource on a phone loads the URL; here the host follows it (point f)
        ["Source"] = (h, v) => { if (v is IWebView w) HeadlessHost.Current?.OnWebViewSource(w); },
    };

    public static readonly CommandMapper<IView, StubViewHandler> CommandMapper = new()
    {
        // NavigationViewHandler's job: realise the new stack, then report back (NavigationPage awaits this)
        ["RequestNavigation"] = (h, v, arg) =>
        {
            var request = (NavigationRequest)arg;
            foreach (var page in request.NavigationStack) page.ToHandler(h.MauiContext);
            ((BindableObject)v).Dispatcher.Dispatch(() => ((IStackNavigation)v).NavigationFinished(request.NavigationStack));
        },
        // WebView.EvaluateJavaScriptAsync: the script is printed, never run (no JavaScript engine here); the answer is null
        ["EvaluateJavaScriptAsync"] = (h, v, arg) => Console.WriteLine("[web] js " + ((EvaluateJavaScriptAsyncRequest)arg).Script),
        // ScrollView.ScrollToAsync awaits the platform's "scroll finished"
        ["RequestScrollTo"] = (h, v, arg) =>
        {
            if (v is not ScrollView sv || arg is not ScrollToRequest r) return;
            sv.SetScrolledPosition(r.HorizontalOffset, r.VerticalOffset);
            sv.SendScrollFinished();
        },
    };

    public StubViewHandler() : base(Mapper, CommandMapper) { }
    protected override object CreatePlatformView() => new object();
    public override void Invoke(string command, object args) { base.Invoke(command, args); StubRequests.Complete(args); }
}

/// <summary>Handler for non-view elements: Application, Window, Toolbar, menu items...</summary>
public sealed class StubElementHandler : ElementHandler<IElement, object>
{
    public StubElementHandler() : base(new PropertyMapper<IElement, StubElementHandler>(), new CommandMapper<IElement, StubElementHandler>()) { }
    protected override object CreatePlatformElement() => new object();
    public override void Invoke(string command, object args) { base.Invoke(command, args); StubRequests.Complete(args); }
}

/// <summary>Replaces MAUI's handler factory: any element gets a stub handler (order-independent of ConfigureMauiHandlers).</summary>
public sealed class StubHandlersFactory(IMauiHandlersCollection collection) : IMauiHandlersFactory
{
    public Type GetHandlerType(Type t) => typeof(IView).IsAssignableFrom(t) ? typeof(StubViewHandler) : typeof(StubElementHandler);
    public IElementHandler GetHandler(Type t) => typeof(IView).IsAssignableFrom(t) ? new StubViewHandler() : new StubElementHandler();
    public IElementHandler GetHandler<T>() where T : IElement => GetHandler(typeof(T));
    public IMauiHandlersCollection GetCollection() => collection;
    public object GetService(Type t) => GetHandler(t);
}

/// <summary>
/// Controls sometimes awaits a platform answer (EvaluateJavaScriptAsync, Focus, RequestDisplayDensity...).
/// Nobody answers on a stub, so answer with a default instead of hanging/throwing.
/// </summary>
static class StubRequests
{
    public static void Complete(object args)
    {
        switch (args)
        {
            case null: return;
            case FocusRequest f: f.TrySetResult(true); return;
            case RetrievePlatformValueRequest<float> r: r.TrySetResult(1f); return;   // display density
        }
        for (var t = args.GetType(); t != null; t = t.BaseType)
        {
            if (!t.IsGenericType) continue;
            var def = t.GetGenericTypeDefinition();
            if (def != typeof(TaskCompletionSource<>) && def != typeof(RetrievePlatformValueRequest<>)) continue;
            var arg = t.GetGenericArguments()[0];
            t.GetMethod("TrySetResult", new[] { arg })!.Invoke(args, new[] { arg.IsValueType ? Activator.CreateInstance(arg) : null });
            return;
        }
    }
}
