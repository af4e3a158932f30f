// The headless host that plays the phone for the app on net10.0: its single UI thread (dispatcher, timers, idle wait).
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Maui.Dispatching;

namespace Headless;

/// <summary>
/// A single-threaded "UI thread": a queue pumped by the thread that created it. It is the IDispatcher
/// (BindableObject.Dispatcher, Application.Dispatcher, MainThread via MAUI's MainThreadBridgeInitializer)
/// and the SynchronizationContext, so `await` in app code resumes on it.
/// </summary>
public sealed class HeadlessDispatcher : IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> _queue = new();
    private readonly Thread _thread = Thread.CurrentThread;

    public HeadlessDispatcher()
    {
        SynchronizationContext.SetSynchronizationContext(new Context(this));
        HttpActivity.Start();
    }

    public IDispatcher GetForCurrentThread() => this;   // one UI thread for everybody
    public bool IsDispatchRequired => Thread.CurrentThread != _thread;
    public bool Dispatch(Action action) { _queue.Add(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action), TaskScheduler.Default);
        return true;
    }
    public IDispatcherTimer CreateTimer() => new Timer(this);

    /// <summary>Pump until the task is done or the time is up.</summary>
    public void Run(Task task, int maxMs = 30000)
    {
        var sw = Stopwatch.StartNew();
        while (!task.IsCompleted && sw.ElapsedMilliseconds < maxMs) if (_queue.TryTake(out var a, 20)) Execute(a);
        if (task.IsCompleted) task.GetAwaiter().GetResult();
        else Console.WriteLine($"[host] still waiting after {maxMs} ms");
    }

    /// <summary>Pump until nothing was queued and no HTTP request was in flight for quietMs (async handlers finish).</summary>
    public void RunUntilIdle(int quietMs = 120, int maxMs = 30000)
    {
        var sw = Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds < maxMs)
        {
            if (_queue.TryTake(out var a, quietMs)) { Execute(a); continue; }
            if (!HttpActivity.Busy(quietMs)) return;
        }
        Console.WriteLine($"[host] still busy after {maxMs} ms");
    }

    /// <summary>Pump for a while (timers, delays), then until idle.</summary>
    public void Pump(int ms)
    {
        var sw = Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds < ms) if (_queue.TryTake(out var a, (int)Math.Max(1, ms - sw.ElapsedMilliseconds))) Execute(a);
        RunUntilIdle();
    }

    private static void Execute(Action a)
    {
        try { a(); }
        catch (Exception ex) { HeadlessHost.Report(ex); }   // a phone would crash here
    }

    private sealed class Context(HeadlessDispatcher d) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback cb, object state) => d.Dispatch(() => cb(state));
        public override void Send(SendOrPostCallback cb, object state)
        {
            if (!d.IsDispatchRequired) { cb(state); return; }
            using var done = new ManualResetEventSlim();
            d.Dispatch(() => { try { cb(state); } finally { done.Set(); } });
            done.Wait();
        }
        public override SynchronizationContext CreateCopy() => this;
    }

    private sealed class Timer(HeadlessDispatcher d) : IDispatcherTimer
    {
        private System.Threading.Timer _t;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _t != null;
        public event EventHandler Tick;
        public void Start()
        {
            Stop();
            _t = new System.Threading.Timer(_ => d.Dispatch(() =>
            {
                if (_t == null) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }
        public void Stop() { _t?.Dispose(); _t = null; }
    }
}

/// <summary>Counts HTTP requests in flight in the whole process (every HttpClient reports to this listener).</summary>
sealed class HttpActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    private static int _inFlight;
    private static long _lastEnd;
    public static void Start() => DiagnosticListener.AllListeners.Subscribe(new HttpActivity());
    public static bool Busy(int quietMs) => Volatile.Read(ref _inFlight) > 0 || Environment.TickCount64 - Volatile.Read(ref _lastEnd) < quietMs;

    public void OnNext(DiagnosticListener l)
    {
        if (l.Name == "HttpHandlerDiagnosticListener")
            l.Subscribe(this, name => name is "System.Net.Http.Request" or "System.Net.Http.Response");
    }
    public void OnNext(KeyValuePair<string, object> e)
    {
        if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref _inFlight);
        else if (e.Key == "System.Net.Http.Response") { Interlocked.Decrement(ref _inFlight); Volatile.Write(ref _lastEnd, Environment.TickCount64); }
    }
    public void OnCompleted() { }
    public void OnError(Exception error) { }
}

/// <summary>Animation ticker on the UI loop (MAUI's net10.0 Ticker fires on a pool thread).</summary>
public sealed class UiTicker(IDispatcher dispatcher) : Microsoft.Maui.Animations.ITicker
{
    private IDispatcherTimer _timer;
    public bool IsRunning => _timer?.IsRunning == true;
    public bool SystemEnabled => true;
    public int MaxFps { get; set; } = 60;
    public Action Fire { get; set; }
    public void Start()
    {
        if (_timer != null) return;
        _timer = dispatcher.CreateTimer();
        _timer.Interval = TimeSpan.FromMilliseconds(1000.0 / MaxFps);
        _timer.Tick += (_, _) => Fire?.Invoke();
        _timer.Start();
    }
    public void Stop() { _timer?.Stop(); _timer = null; }
}
