// Stand-in for Microsoft.Maui.Controls.MessagingCenter, which MAUI 10 no longer makes public:
// Subscribe, Unsubscribe and Send, by sender type, message name and (optionally) argument type.
namespace Microsoft.Maui.Controls;

public static class MessagingCenter
{
    sealed record Subscription(WeakReference Subscriber, string Message, Type Sender, Type Args, Delegate Callback, object Source);

    static readonly List<Subscription> subscriptions = new();

    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        => Add(subscriber, message, typeof(TSender), null, callback, source);

    public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        => Add(subscriber, message, typeof(TSender), typeof(TArgs), callback, source);

    public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        => Remove(subscriber, message, typeof(TSender), null);

    public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        => Remove(subscriber, message, typeof(TSender), typeof(TArgs));

    public static void Send<TSender>(TSender sender, string message) where TSender : class
    {
        foreach (var s in Matching(message, typeof(TSender), null, sender))
            ((Action<TSender>)s.Callback)(sender);
    }

    public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
    {
        foreach (var s in Matching(message, typeof(TSender), typeof(TArgs), sender))
            ((Action<TSender, TArgs>)s.Callback)(sender, args);
    }

    static void Add(object subscriber, string message, Type sender, Type args, Delegate callback, object source)
    {
        ArgumentNullException.ThrowIfNull(subscriber);
        ArgumentNullException.ThrowIfNull(callback);
        lock (subscriptions)
            subscriptions.Add(new Subscription(new WeakReference(subscriber), message, sender, args, callback, source));
    }

    static void Remove(object subscriber, string message, Type sender, Type args)
    {
        lock (subscriptions)
            subscriptions.RemoveAll(s => !s.Subscriber.IsAlive
                || (ReferenceEquals(s.Subscriber.Target, subscriber) && s.Message == message && s.Sender == sender && s.Args == args));
    }

    static List<Subscription> Matching(string message, Type sender, Type args, object source)
    {
        lock (subscriptions)
        {
            subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
            return subscriptions.Where(s => s.Message == message && s.Args == args && s.Sender.IsAssignableFrom(sender)
                && (s.Source == null || ReferenceEquals(s.Source, source))).ToList();
        }
    }
}
