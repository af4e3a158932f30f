// Stand-in for Microsoft.Maui.Controls.MessagingCenter, which MAUI 10 no longer makes public:
// Subscribe, Unsubscribe and Send, by sender type, message name and (optionally) argument type; every caller passes a null source.
namespace Microsoft.Maui.Controls;

public static class MessagingCenter
{
    sealed record Subscription(WeakReference Subscriber, string Message, Type Sender, Type Args, Delegate Callback);

    static readonly List<Subscription> subscriptions = new();

    /// <summary>
    /// The source argument is ignored here, so any sender of the type reaches the callback; MAUI,
    /// given a source, delivers only that sender's messages.
    /// </summary>
    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        => Add(subscriber, message, typeof(TSender), null, callback);

    public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        => Add(subscriber, message, typeof(TSender), typeof(TArgs), callback);

    public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
    {
        lock (subscriptions)
            subscriptions.RemoveAll(s => !s.Subscriber.IsAlive
                || (ReferenceEquals(s.Subscriber.Target, subscriber) && s.Message == message && s.Sender == typeof(TSender) && s.Args == null));
    }

    /// <summary>
    /// A null sender is accepted here, unlike MAUI, which throws ArgumentNullException.
    /// </summary>
    public static void Send<TSender>(TSender sender, string message) where TSender : class
    {
        foreach (var s in Matching(message, typeof(TSender), null))
            ((Action<TSender>)s.Callback)(sender);
    }

    public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
    {
        foreach (var s in Matching(message, typeof(TSender), typeof(TArgs)))
            ((Action<TSender, TArgs>)s.Callback)(sender, args);
    }

    static void Add(object subscriber, string message, Type sender, Type args, Delegate callback)
    {
        ArgumentNullException.ThrowIfNull(subscriber);
        ArgumentNullException.ThrowIfNull(callback);
        lock (subscriptions)
            subscriptions.Add(new Subscription(new WeakReference(subscriber), message, sender, args, callback));
    }

    static List<Subscription> Matching(string message, Type sender, Type args)
    {
        lock (subscriptions)
        {
            subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
            return subscriptions.Where(s => s.Message == message && s.Args == args && s.Sender.IsAssignableFrom(sender)).ToList();
        }
    }
}
