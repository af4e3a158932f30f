// The headless host that plays the phone for the app on net10.0: the text driver (show, type, tap, select, back...).
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Maui.Controls.Internals;
using MapView = Microsoft.Maui.Controls.Maps.Map;

namespace Headless;

/// <summary>A command the driver cannot carry out (nothing by that name, disabled...): reported as "> error: ...".</summary>
public sealed class DriverException(string message) : Exception(message);

/// <summary>A text UI over the app's pages: lists what the current page shows, types, taps, selects.</summary>
public sealed class TextDriver(HeadlessHost host)
{
    private static readonly MethodInfo SendTapped =   // internal void SendTapped(View sender, Func<IElement, Point?> getPosition)
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;
    private readonly ConditionalWeakTable<ItemsView, Dictionary<object, Element>> _rowViews = new();

    /// <summary>The page the user sees: modal top, else through Flyout/Navigation/Tabbed/Shell containers.</summary>
    public Page CurrentPage
    {
        get
        {
            var modal = host.Window.Navigation.ModalStack;
            Page p = modal.Count > 0 ? modal[^1] : host.Window.Page;
            while (true)
                switch (p)
                {
                    case FlyoutPage f: p = f.IsPresented ? f.Flyout : f.Detail; continue;
                    case Shell s: p = s.CurrentPage; continue;
                    case IPageContainer<Page> c when c.CurrentPage != null: p = c.CurrentPage; continue;
                    default: return p;
                }
        }
    }

    private FlyoutPage Flyout
    {
        get
        {
            var modal = host.Window.Navigation.ModalStack;
            for (Page p = modal.Count > 0 ? modal[^1] : host.Window.Page; p != null; p = (p as IPageContainer<Page>)?.CurrentPage)
                if (p is FlyoutPage f) return f;
            return null;
        }
    }

    // ---- what is on the screen ----

    private static IEnumerable<Element> Walk(Element e)
    {
        if (e is VisualElement { IsVisible: false }) yield break;
        yield return e;
        IEnumerable<Element> children = e switch
        {
            ListView lv => new[] { lv.HeaderElement, lv.FooterElement }.Where(h => h != null),   // rows: see Rows
            ViewCell vc => vc.View != null ? new[] { vc.View } : Array.Empty<Element>(),
            _ => ((IElementController)e).LogicalChildren,
        };
        foreach (var c in children.ToList()) foreach (var d in Walk(c)) yield return d;
    }

    private IEnumerable<Element> Visible() => CurrentPage == null ? Enumerable.Empty<Element>() : Walk(CurrentPage);

    /// <summary>Rows of a list: (index, item, the row's view: a Cell for ListView, an inflated template for ItemsView).</summary>
    private List<(int Index, object Item, Element View)> Rows(Element list)
    {
        var rows = new List<(int, object, Element)>();
        if (list is ListView lv)
        {
            var cells = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            for (int i = 0; i < cells.Count; i++) rows.Add((i, cells[i].BindingContext, cells[i]));
        }
        else if (list is ItemsView iv && iv.ItemsSource != null)
        {
            var cache = _rowViews.GetOrCreateValue(iv);
            int i = 0;
            foreach (var item in iv.ItemsSource)
            {
                if (item == null || !cache.TryGetValue(item, out var view))
                {
                    var template = iv.ItemTemplate is DataTemplateSelector sel ? sel.SelectTemplate(item, iv) : iv.ItemTemplate;
                    var content = template?.CreateContent();
                    view = content as View ?? (content as ViewCell)?.View;
                    if (view != null)
                    {
                        view.Parent = iv;               // RelativeSource / ancestor bindings, as a realised row has
                        view.BindingContext = item;
                        host.EnsureHandlers(view);
                        if (item != null) cache[item] = view;
                    }
                }
                rows.Add((i++, item, view));
            }
        }
        return rows;
    }

    private static string RowText((int Index, object Item, Element View) r) => r.View switch
    {
        TextCell t => Join(new[] { t.Text, t.Detail }),
        null => r.Item?.ToString(),
        var v => Join(Walk(v).Select(Short)) is { Length: > 0 } s ? s : r.Item?.ToString(),
    };

    private static string Join(IEnumerable<string> parts) => string.Join(" | ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(Flat));
    private static string Flat(string s) => s?.ReplaceLineEndings(" ").Trim();

    private static string Short(Element e) => e switch
    {
        Label l => Text(l),
        Button b => $"[{b.Text}]",
        ImageButton ib => $"[img:{Src(ib.Source)}]",
        Image i when Src(i.Source) != null => $"img:{Src(i.Source)}",
        Entry x => $"\"{x.Text}\"",
        CheckBox c => c.IsChecked ? "[x]" : "[ ]",
        Switch s => s.IsToggled ? "(on)" : "(off)",
        Microsoft.Maui.Controls.Shapes.Shape or BoxView => Dot(e),
        _ => null,
    };

    /// <summary>The colour of a dot or box (BoxView, Ellipse...), as "●#RRGGBB"; null when it paints nothing.</summary>
    private static string Dot(Element e)
    {
        var c = e switch
        {
            BoxView b => b.Color ?? b.BackgroundColor ?? (b.Background as SolidColorBrush)?.Color,
            Microsoft.Maui.Controls.Shapes.Shape sh => (sh.Fill as SolidColorBrush)?.Color ?? (sh.Stroke as SolidColorBrush)?.Color,
            _ => null,
        };
        bool line = e is BoxView bv && (bv.HeightRequest is > 0 and <= 2 || bv.WidthRequest is > 0 and <= 2);
        return c == null || c.Alpha == 0 || line ? null : "●" + c.ToRgbaHex(c.Alpha < 1);   // thin boxes are separator lines
    }

    public static string Name(Element e) => e.AutomationId ?? e.StyleId;
    private static string Text(Element e) => e switch
    {
        Label l => string.IsNullOrEmpty(l.Text) && l.FormattedText is { } f ? string.Concat(f.Spans.Select(s => s.Text)) : l.Text,
        Button b => b.Text,
        TextCell t => t.Text,
        _ => null,
    };
    private static string Src(ImageSource s) => s switch
    {
        null => null,
        FileImageSource f => f.File,
        UriImageSource u => u.Uri?.ToString(),
        _ => s.GetType().Name,
    };
    private static bool HasTap(Element e) =>
        e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
        || e is Label { FormattedText: { } f } && f.Spans.Any(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any());

    public string Describe()
    {
        var sb = new StringBuilder();
        var page = CurrentPage;
        sb.Append($"== {page?.GetType().Name} \"{page?.Title}\"");
        if (host.Window.Navigation.ModalStack.Count > 0) sb.Append(" (modal)");
        if (Flyout?.IsPresented == true) sb.Append(" (menu open)");
        sb.AppendLine();
        var folded = new HashSet<Element>();   // plain contents of a tappable group, shown on the group's line
        foreach (var e in Visible())
        {
            if (folded.Contains(e)) continue;
            string n = Name(e) is { } s ? $"#{s} " : "";
            string flags = (e is VisualElement { IsEnabled: false } ? " (disabled)" : "") + (HasTap(e) && e is Label or Image ? " (tappable)" : "");
            string line = e switch
            {
                Label x when !string.IsNullOrWhiteSpace(Text(x)) || HasTap(x) => $"label {n}\"{Flat(Text(x))}\"",
                Entry x => $"entry {n}\"{x.Text}\" placeholder=\"{x.Placeholder}\"" + (x.IsPassword ? " (password)" : ""),
                SearchBar x => $"search {n}\"{x.Text}\" placeholder=\"{x.Placeholder}\"",
                Editor x => $"editor {n}\"{x.Text}\" placeholder=\"{x.Placeholder}\"",
                Button x => $"button {n}\"{Flat(x.Text)}\"" + (x.ImageSource != null ? $" img:{Src(x.ImageSource)}" : ""),
                ImageButton x => $"imagebutton {n}{Src(x.Source)}",
                Image x when x.Source != null || n != "" => $"image {n}{Src(x.Source)}",
                CheckBox x => $"checkbox {n}" + (x.IsChecked ? "[x]" : "[ ]"),
                Switch x => $"switch {n}" + (x.IsToggled ? "on" : "off"),
                Picker x => $"picker {n}\"{x.Title}\" selected=\"{x.SelectedItem switch { null => null, var i => x.ItemDisplayBinding == null ? i.ToString() : x.Items.ElementAtOrDefault(x.SelectedIndex) }}\" items: {string.Join(" | ", x.Items)}",
                DatePicker x => $"datepicker {n}{x.Date:yyyy-MM-dd}",
                ActivityIndicator { IsRunning: true } => $"busy {n}".TrimEnd(),
                MapView x => $"map {n}pins: " + string.Join(" | ", x.Pins.Select(p => string.Create(CultureInfo.InvariantCulture, $"{p.Label} ({p.Location?.Latitude},{p.Location?.Longitude})"))),
                ListView or ItemsView => ListLine(e, n),
                WebView x => WebLine(x, n),
                View v when HasTap(v) => $"tappable {n}\"{Join(Fold(v, folded).Select(Short))}\"",
                Microsoft.Maui.Controls.Shapes.Shape or BoxView when Dot(e) != null => $"shape {n}{Dot(e)}",
                _ => null,
            };
            if (line != null) sb.AppendLine("  " + line + flags);
        }
        foreach (var d in host.Dialogs) sb.AppendLine("  dialog " + d);
        return sb.ToString().TrimEnd();
    }

    private static IEnumerable<Element> Fold(View group, HashSet<Element> folded)
    {
        foreach (var d in Walk(group).Skip(1))
            if (!HasTap(d) && (d is BoxView or Microsoft.Maui.Controls.Shapes.Shape || Name(d) == null && d is Label or Image)) { folded.Add(d); yield return d; }
    }

    private string ListLine(Element list, string n)
    {
        var rows = Rows(list);
        var kind = list switch { ListView => "list", CarouselView c => $"carousel position={c.Position}", _ => "collection" };
        var sb = new StringBuilder($"{kind} {n}({rows.Count} rows)");
        foreach (var r in rows) sb.Append($"\n    [{r.Index}] {RowText(r)}");
        if (rows.Count == 0 && list is ItemsView { EmptyView: string empty }) sb.Append($" empty=\"{Flat(empty)}\"");
        return sb.ToString();
    }

    private string WebLine(WebView w, string n)
    {
        var sb = new StringBuilder($"webview {n}{(w.Source as UrlWebViewSource)?.Url ?? w.Source?.GetType().Name}");
        if (host.Web.Url.TryGetValue(w, out var url) && url != (w.Source as UrlWebViewSource)?.Url) sb.Append($" (at {url})");
        if (host.Web.Html.TryGetValue(w, out var html))
        {
            var text = WebViewFollower.PlainText(html);
            sb.Append("\n    text: " + (text.Length > 2000 ? text[..2000] + "..." : text));
            foreach (var (t, href) in host.Web.Links(w).Take(40)) sb.Append($"\n    link \"{t}\" -> {href}");
        }
        return sb.ToString();
    }

    // ---- finding things ----

    /// <summary>Visible elements of the page, then the elements inside list rows.</summary>
    private IEnumerable<Element> Candidates()
    {
        var page = Visible().ToList();
        return page.Concat(page.Where(e => e is ListView or ItemsView).SelectMany(l => Rows(l)).Where(r => r.View != null).SelectMany(r => Walk(r.View)));
    }

    private static bool Is(string a, string key, int pass) => a != null && pass switch
    {
        0 => a == key,
        1 => string.Equals(Flat(a), key.Trim(), StringComparison.OrdinalIgnoreCase),
        _ => Flat(a).Contains(key.Trim(), StringComparison.OrdinalIgnoreCase),
    };

    private static bool FileIs(ImageSource s, string key, int pass) =>
        Src(s) is { } f && pass < 2 && (Is(f, key, pass) || Is(Path.GetFileNameWithoutExtension(f), key, pass));

    /// <summary>By name (x:Name / AutomationId), then by visible text, placeholder or image file; exact, then loosely.</summary>
    private Element Find(string key, Func<Element, bool> filter = null)
    {
        var all = Candidates().Where(filter ?? (_ => true)).ToList();
        for (int pass = 0; pass < 3; pass++)
        {
            var hit = all.FirstOrDefault(e => pass < 2 && Is(Name(e), key, pass)
                || Is(Text(e), key, pass)
                || e is InputView iv && pass < 2 && Is(iv.Placeholder, key, pass)
                || e is Image i && FileIs(i.Source, key, pass)
                || e is ImageButton ib && FileIs(ib.Source, key, pass));
            if (hit != null) return hit;
        }
        throw new DriverException($"nothing called '{key}' on {CurrentPage?.GetType().Name}");
    }

    // ---- commands ----

    public void Type(string key, string text)
    {
        switch (Find(key, e => e is InputView or DatePicker))
        {
            case VisualElement { IsEnabled: false }: throw new DriverException($"'{key}' is disabled");
            case InputView iv: Keys(iv, text); break;   // Entry, Editor, SearchBar
            case DatePicker dp: dp.Date = DateTime.Parse(text, CultureInfo.InvariantCulture); break;
        }
    }

    /// <summary>As a phone keyboard: deletes back to what the old and new text share, then types the rest, a character
    /// at a time; each key raises TextChanged and the UI thread runs (and the app's requests finish) before the next one.</summary>
    private void Keys(InputView iv, string text)
    {
        var old = iv.Text ?? "";
        int same = 0;
        while (same < old.Length && same < text.Length && old[same] == text[same]) same++;
        for (int n = old.Length - 1; n >= same; n--) { iv.Text = old[..n]; host.Dispatcher.RunUntilIdle(1); }
        for (int n = same + 1; n <= text.Length; n++) { iv.Text = text[..n]; host.Dispatcher.RunUntilIdle(1); }
    }

    public void Tap(string key)
    {
        var found = Find(key);
        for (var e = found; e != null && e is not Page; e = e.Parent)
        {
            if (e is Button or ImageButton or CheckBox or Switch || HasTap(e))
                if (e is VisualElement { IsEnabled: false }) throw new DriverException($"'{key}' is disabled");
            switch (e)
            {
                // Raises Clicked and runs Command only. A finger on a phone also raises Pressed
                // and Released before Clicked.
                case Button b: ((IButtonController)b).SendClicked(); return;   // Clicked + Command
                case ImageButton ib: ((IButtonController)ib).SendClicked(); return;
                case CheckBox cb: cb.IsChecked = !cb.IsChecked; return;
                case Switch sw: sw.IsToggled = !sw.IsToggled; return;
                case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap:
                    SendTapped.Invoke(tap, new object[] { v, null }); return;   // Tapped + Command
                case Label { FormattedText: { } f } l:
                    var span = f.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                        .OrderByDescending(s => Is(s.Text, key, 1)).FirstOrDefault();
                    if (span == null) break;
                    SendTapped.Invoke(span.GestureRecognizers.OfType<TapGestureRecognizer>().First(), new object[] { l, null }); return;
                case Cell c when c.Parent is ListView lv:   // a tap on a row: the list's row tap
                    SelectRow(lv, Rows(lv).First(r => r.View == c)); return;
                case View v when v.Parent is ItemsView iv:
                    SelectRow(iv, Rows(iv).First(r => r.View == v)); return;
            }
        }
        throw new DriverException($"{found.GetType().Name} '{key}' is not tappable");
    }

    /// <summary>select LIST ROW (LIST a list or picker name; ROW an index or the row's text) or select ROW (any list).</summary>
    public void Select(string args)
    {
        var parts = args.Split(' ', 2);
        var lists = Visible().Where(e => e is ListView or ItemsView or Picker).ToList();
        var named = lists.FirstOrDefault(l => Name(l) == parts[0]);
        string row = named != null && parts.Length == 2 ? parts[1] : args;
        var where = named != null && parts.Length == 2 ? new List<Element> { named } : lists;
        if (where.Count == 0) throw new DriverException("no list on " + CurrentPage?.GetType().Name);
        for (int pass = 1; pass < 3; pass++)
            foreach (var l in where)
            {
                if (l is Picker p)
                {
                    int i = int.TryParse(row, out var k) && where.Count == 1 ? k : p.Items.ToList().FindIndex(t => Is(t, row, pass));
                    if (i >= 0 && i < p.Items.Count) { p.SelectedIndex = i; return; }
                    continue;
                }
                var rows = Rows(l);
                var hit = int.TryParse(row, out var n) && where.Count == 1 ? rows.FirstOrDefault(r => r.Index == n)
                        : rows.FirstOrDefault(r => Is(RowText(r), row, pass));
                if (hit.View != null || hit.Item != null) { SelectRow(l, hit); return; }
            }
        throw new DriverException($"no row '{row}'");
    }

    private void SelectRow(Element list, (int Index, object Item, Element View) row)
    {
        if (list is VisualElement { IsEnabled: false }) throw new DriverException("the list is disabled");
        var tap = row.View == null ? default : Walk(row.View).OfType<View>().Select(v => (v, t: v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault())).FirstOrDefault(x => x.t != null);
        switch (list)
        {
            case ListView lv: lv.NotifyRowTapped(row.Index, cell: row.View as Cell); break;   // SelectedItem + ItemSelected + ItemTapped
            case CarouselView cv:
                cv.Position = row.Index;
                if (tap.t != null) SendTapped.Invoke(tap.t, new object[] { tap.v, null });
                break;
            case SelectableItemsView sv when tap.t != null && (sv.SelectionMode == SelectionMode.None || Equals(tap.v, row.View)):
                SendTapped.Invoke(tap.t, new object[] { tap.v, null }); break;   // the row's own tap
            case SelectableItemsView { SelectionMode: SelectionMode.Multiple } sv: sv.SelectedItems.Add(row.Item); break;
            case SelectableItemsView { SelectionMode: SelectionMode.Single } sv: sv.SelectedItem = row.Item; break;   // SelectionChanged + command
            default: throw new DriverException("the row does not take a tap");
        }
    }

    /// <summary>The hardware back button, as Android's activity passes it to the window.</summary>
    public void Back()
    {
        // Completing with null means DisplayAlert gives false, because null never equals the
        // Accept text. DisplayActionSheet and DisplayPromptAsync give null.
        if (host.Dialogs.LastOrDefault() is { } d) { d.Complete(null); return; }   // back dismisses a dialog

        // A false result means nothing in the app took the key. On Android the activity would then
        // finish; here only a line is printed and the host keeps running.
        if (!((IWindow)host.Window).BackButtonClicked()) Console.WriteLine("[host] back not handled: the app would close");
    }

    public void Link(string key)
    {
        var wv = Visible().OfType<WebView>().FirstOrDefault() ?? throw new DriverException("no web view on " + CurrentPage?.GetType().Name);
        var links = host.Web.Links(wv);
        for (int pass = 0; pass < 3; pass++)
            foreach (var (text, href) in links)
                if (Is(text, key, pass) || Is(href, key, pass))
                {
                    host.Dispatcher.Run(host.Web.Follow(wv, href));
                    return;
                }
        throw new DriverException($"no link '{key}'");
    }

    public void Answer(string answer)
    {
        var d = host.Dialogs.LastOrDefault() ?? throw new DriverException("no dialog");
        if (d.Kind == "prompt") { d.Complete(answer == null || answer == d.Buttons[1] ? null : answer); return; }
        var button = d.Buttons.FirstOrDefault(b => Is(b, answer ?? "", 0)) ?? d.Buttons.FirstOrDefault(b => Is(b, answer ?? "", 1))
            ?? throw new DriverException($"the dialog has no button '{answer}' ({string.Join(" | ", d.Buttons)})");
        d.Complete(button);
    }

    public const string Help = "commands: show | type NAME TEXT | tap NAME|TEXT | select [LIST] ROW | answer BUTTON|TEXT | back | menu | open URL | link TEXT|HREF | wait MS | quit";

    /// <summary>Run one command line; what it prints goes to the console. The caller pumps and prints the marker.</summary>
    public void Execute(string line)
    {
        var verb = line.Split(' ', 2)[0];
        var rest = line.Length > verb.Length ? line[(verb.Length + 1)..] : null;
        string Need() => string.IsNullOrEmpty(rest) ? throw new DriverException($"{verb}: missing argument") : rest;
        if (host.Dialogs.LastOrDefault() is { } open && verb is "tap" or "type" or "select" or "menu" or "link")
            throw new DriverException($"a dialog is open: {open}");
        switch (verb)
        {
            case "show": Console.WriteLine(Describe()); break;
            case "type": var p = Need().Split(' ', 2); Type(p[0], p.Length > 1 ? p[1] : ""); break;
            case "tap": Tap(Need()); break;
            case "select": Select(Need()); break;
            case "answer": Answer(rest); break;
            case "back": Back(); break;
            case "menu": var f = Flyout ?? throw new DriverException("no side menu here"); f.IsPresented = !f.IsPresented; break;
            case "open": ((com.albedex.velmevex.mobile.App)host.App).ParseAndPerformNavigation(Need()); break;
            case "link": Link(Need()); break;
            case "wait": host.Dispatcher.Pump(int.TryParse(Need(), out var ms) ? ms : throw new DriverException("wait MS")); break;
            default: throw new DriverException(Help);
        }
    }
}
