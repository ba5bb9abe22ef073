// Stand-in for the Android host part of Xamarin.Forms (see FormsPlatform.cs): what a renderer does
// for the app's pages, without drawing. It sends Appearing and Disappearing as pages come on and
// leave the screen, handles the back key, loads web views, prints the visible page as text and
// finds an element by x:Name or text to tap, type into, pick or select.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;

namespace AndroidHost
{
    /// <summary>
    /// Load records the activity and app and, on its first call only, hooks Update to run after
    /// each UiLoop item, then posts an empty item so that an Update follows. Update rebuilds the
    /// chain of on-screen pages, from the top modal page or MainPage down through flyout,
    /// navigation and tabbed pages, and compares it with the chain kept from the previous round. It
    /// repeats this for up to ten rounds, so pages changed by Appearing or Disappearing handlers
    /// get their own events in a later round. Print, Find and Tap walk that same chain through
    /// Elements, which expands lists into rows cached per list and item in weak tables; a row
    /// therefore keeps its state and its link back to its list and item between calls. Find tries
    /// an exact x:Name, then exact text, then image name, then contained text, and takes the nth
    /// hit when the target ends in "#n".
    /// </summary>
    public static class FormsHost
    {
        private static List<Page> _visible = new List<Page>();
        private static bool _hooked;
        private static readonly ConditionalWeakTable<BindableObject, Tuple<IEnumerable, Dictionary<object, Element>>> _rows = new ConditionalWeakTable<BindableObject, Tuple<IEnumerable, Dictionary<object, Element>>>();
        private static readonly ConditionalWeakTable<Element, Tuple<BindableObject, object>> _rowOf = new ConditionalWeakTable<Element, Tuple<BindableObject, object>>();
        private static readonly ConditionalWeakTable<WebView, string> _loaded = new ConditionalWeakTable<WebView, string>();

        public static global::Android.App.Activity Activity { get; private set; }

        public static Application App { get; private set; }

        public static void Load(global::Android.App.Activity activity, Application application)
        {
            Activity = activity;
            App = application;
            _visible = new List<Page>();
            if (!_hooked)
            {
                UiLoop.AfterEachItem += Update;
                _hooked = true;
            }
            UiLoop.Post(() => { });
        }

        /// <summary>
        /// Forgets the app, as a new process would: no app, no message subscriptions.
        /// </summary>
        public static void Reset()
        {
            App = null;
            Activity = null;
            _visible = new List<Page>();
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(MessagingCenter.Instance, null);
        }

        /// <summary>
        /// True while the Forms app's activity is the one on screen.
        /// </summary>
        public static bool IsShowing => App != null && Activity != null && ActivityManager.Top == Activity && ActivityManager.Stack.Contains(Activity);

        private static Page Root()
        {
            var main = App?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        /// <summary>
        /// The pages on screen, outermost first.
        /// </summary>
        public static List<Page> VisibleChain()
        {
            var chain = new List<Page>();
            void Walk(Page page)
            {
                if (page == null)
                {
                    return;
                }
                chain.Add(page);
                switch (page)
                {
                    case MasterDetailPage flyout:
                        if (flyout.IsPresented)
                        {
                            Walk(flyout.Master);
                        }
                        Walk(flyout.Detail);
                        break;
                    case NavigationPage navigation:
                        Walk(navigation.CurrentPage);
                        break;
                    case TabbedPage tabs:
                        Walk(tabs.CurrentPage);
                        break;
                }
            }
            if (IsShowing)
            {
                Walk(Root());
            }
            return chain;
        }

        /// <summary>
        /// Sends Disappearing to the pages that left the screen and Appearing to those that came
        /// on it, until nothing changes; then loads web views whose source changed.
        /// </summary>
        public static void Update()
        {
            if (App == null)
            {
                return;
            }
            for (var round = 0; round < 10; round++)
            {
                var chain = VisibleChain();
                var gone = _visible.Where(p => !chain.Contains(p)).Reverse().ToList();
                var come = chain.Where(p => !_visible.Contains(p)).ToList();
                _visible = chain;
                if (gone.Count == 0 && come.Count == 0)
                {
                    break;
                }
                gone.ForEach(p => p.SendDisappearing());
                come.ForEach(p => p.SendAppearing());
            }
            foreach (var web in VisibleChain().OfType<ContentPage>().SelectMany(p => Elements(p)).OfType<WebView>().ToList())
            {
                var source = Describe(web.Source);
                if (source != null && (!_loaded.TryGetValue(web, out var last) || last != source))
                {
                    _loaded.AddOrUpdate(web, source);
                    Browse(web, web.Source is UrlWebViewSource url ? url.Url : null, false);
                }
            }
        }

        public static bool SendBackButtonPressed()
        {
            var main = App?.MainPage;
            if (main == null)
            {
                return false;
            }
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                {
                    main.Navigation.PopModalAsync();
                }
                return true;
            }
            return main.SendBackButtonPressed();
        }

        // ---- web views ----

        private static string Describe(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource url: return url.Url;
                case HtmlWebViewSource html: return "html:" + html.Html;
                default: return null;
            }
        }

        /// <summary>
        /// Loads a URL into a web view as its browser would: Navigating (which may cancel), the
        /// page fetched with the view's cookies, then Navigated.
        /// </summary>
        public static void Browse(WebView web, string url, bool followLink)
        {
            var controller = (IWebViewController)web;
            if (url == null)
            {
                var html = ((HtmlWebViewSource)web.Source).Html;
                WebPages.Show(web, null, html);
                controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, null, WebNavigationResult.Success));
                return;
            }
            var navigating = new WebNavigatingEventArgs(followLink ? WebNavigationEvent.NewPage : WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            controller.SendNavigating(navigating);
            if (navigating.Cancel)
            {
                return;
            }
            WebPages.Fetch(url, web.Cookies, (text, ok) =>
            {
                WebPages.Show(web, url, text);
                controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, ok ? WebNavigationResult.Success : WebNavigationResult.Failure));
            });
        }

        // ---- the visual tree ----

        private static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ItemsView<Cell> list:
                    return Rows(list, list.ItemsSource, list.ItemTemplate).Values;
                case ItemsView items:
                    return Rows(items, items.ItemsSource, items.ItemTemplate).Values;
                case Page page when !(page is ContentPage):
                    return Enumerable.Empty<Element>();
                default:
                    return ((IElementController)element).LogicalChildren;
            }
        }

        /// <summary>
        /// The rows of a list, one realized template per item, kept for the item so its state
        /// stays; a new ItemsSource makes new rows, as a list view does.
        /// </summary>
        private static Dictionary<object, Element> Rows(BindableObject list, IEnumerable source, DataTemplate template)
        {
            if (!_rows.TryGetValue(list, out var cached) || cached.Item1 != source)
            {
                if (cached == null)
                {
                    list.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == "ItemsSource")
                        {
                            _rows.Remove(list);
                        }
                    };
                }
                cached = Tuple.Create(source, new Dictionary<object, Element>());
                _rows.AddOrUpdate(list, cached);
            }
            var cache = cached.Item2;
            var rows = new Dictionary<object, Element>();
            if (source == null)
            {
                return rows;
            }
            foreach (var item in source)
            {
                if (item == null || rows.ContainsKey(item))
                {
                    continue;
                }
                if (!cache.TryGetValue(item, out var row))
                {
                    var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : template;
                    var content = chosen?.CreateContent() ?? new TextCell { Text = item.ToString() };
                    row = content is ViewCell cell ? cell.View : content as Element;
                    if (content is Cell c)
                    {
                        c.Parent = (Element)list;
                        c.BindingContext = item;
                    }
                    else if (row != null)
                    {
                        row.Parent = (Element)list;
                        row.BindingContext = item;
                    }
                    cache[item] = row;
                    if (row != null)
                    {
                        _rowOf.AddOrUpdate(row, Tuple.Create(list, item));
                    }
                }
                if (row != null)
                {
                    rows[item] = row;
                }
            }
            return rows;
        }

        public static IEnumerable<Element> Elements(Element root)
        {
            // Only IsVisible hides an element here; elements scrolled off screen, clipped, or of
            // zero size are still listed, although a device would not draw them.
            if (root == null || (root is VisualElement visual && !visual.IsVisible))
            {
                yield break;
            }
            yield return root;
            if (root is Page page && Shell(page) is View titleView)
            {
                foreach (var child in Elements(titleView))
                {
                    yield return child;
                }
            }
            foreach (var child in Children(root).ToList())
            {
                foreach (var element in Elements(child))
                {
                    yield return element;
                }
            }
        }

        private static View Shell(Page page) => NavigationPage.GetTitleView(page);

        /// <summary>
        /// x:Name of each element, from the fields of the app's pages and views that hold it.
        /// </summary>
        private static Dictionary<Element, string> Names(IEnumerable<Element> elements)
        {
            var names = new Dictionary<Element, string>();
            var owners = elements.Concat(elements.Select(e => e.Parent).OfType<Cell>()).Distinct();
            foreach (var owner in owners.Where(e => e.GetType().Assembly != typeof(Element).Assembly))
            {
                for (var type = owner.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(owner) is Element value && !names.ContainsKey(value))
                        {
                            names[value] = field.Name.TrimStart('_');
                        }
                    }
                }
            }
            return names;
        }

        public static bool IsTappable(Element element) =>
            element is Button || element is CheckBox
            || (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any());

        private static string Text(Element element)
        {
            switch (element)
            {
                case Label label: return label.FormattedText?.ToString() ?? label.Text;
                case Button button: return button.Text;
                default: return null;
            }
        }

        /// <summary>
        /// The file name of the image an element shows, or of the first image inside it.
        /// </summary>
        private static string ImageName(Element element)
        {
            ImageSource source = null;
            switch (element)
            {
                case Image image: source = image.Source; break;
                case FFImageLoading.Forms.CachedImage cached: source = cached.Source; break;
                default:
                    return ((IElementController)element).LogicalChildren.Select(ImageName).FirstOrDefault(n => n != null);
            }
            string name;
            switch (source)
            {
                case FileImageSource file: name = file.File; break;
                case UriImageSource uri: name = uri.Uri?.ToString(); break;
                case null: return null;
                default: name = source.GetType() == typeof(StreamImageSource) ? null : source.ToString(); break;
            }
            if (name == null || name.Contains('/'))
            {
                return name?.Substring(name.LastIndexOf('/') + 1);
            }
            var parts = name.Split('.');
            return parts.Length > 2 ? parts[parts.Length - 2] + "." + parts[parts.Length - 1] : name;
        }

        // ---- the screen as text ----

        public static string Print()
        {
            var builder = new StringBuilder();
            var chain = VisibleChain();
            if (chain.Count == 0)
            {
                return "";
            }
            var leaf = chain.Last(p => p is ContentPage || !(p is MultiPage<Page> || p is NavigationPage || p is MasterDetailPage));
            var flyout = chain.OfType<MasterDetailPage>().FirstOrDefault();
            var tabs = chain.OfType<TabbedPage>().FirstOrDefault();
            var navigation = chain.OfType<NavigationPage>().LastOrDefault();
            builder.Append("page: ").Append(leaf.GetType().Name);
            if (!string.IsNullOrEmpty(leaf.Title))
            {
                builder.Append(" \"").Append(leaf.Title).Append('"');
            }
            builder.AppendLine();
            if (flyout != null || (navigation != null && navigation.StackDepth() > 1))
            {
                builder.Append("  bar:");
                if (flyout != null)
                {
                    builder.Append(" [menu]");
                }
                if (navigation != null && navigation.StackDepth() > 1)
                {
                    builder.Append(" [<back]");
                }
                builder.AppendLine();
            }
            if (flyout != null && flyout.IsPresented)
            {
                builder.AppendLine("  side menu:");
                PrintTree(builder, flyout.Master, "    ");
            }
            PrintTree(builder, leaf, "  ");
            if (tabs != null)
            {
                builder.Append("  tabs:");
                foreach (var tab in tabs.Children)
                {
                    var badge = Plugin.Badge.Abstractions.TabBadge.GetBadgeText((tab as NavigationPage)?.RootPage ?? tab);
                    builder.Append(tab == tabs.CurrentPage ? " [*" : " [").Append(tab.Title).Append(string.IsNullOrEmpty(badge) ? "" : " (" + badge + ")").Append(']');
                }
                builder.AppendLine();
            }
            return builder.ToString();
        }

        private static int StackDepth(this NavigationPage navigation) => navigation.Navigation.NavigationStack.Count;

        private static void PrintTree(StringBuilder builder, Element root, string indent)
        {
            var elements = Elements(root).ToList();
            var names = Names(elements);
            foreach (var element in elements)
            {
                var line = Line(element, names.TryGetValue(element, out var name) ? name : null);
                if (line != null)
                {
                    var depth = 0;
                    for (var parent = element.Parent; parent != null && parent != root; parent = parent.Parent)
                    {
                        if (parent is ItemsView || parent is ListView)
                        {
                            depth++;
                        }
                    }
                    builder.Append(indent).Append(new string(' ', depth * 2)).AppendLine(line);
                }
            }
        }

        private static string Line(Element element, string name)
        {
            var tap = IsTappable(element) ? "*" : "";
            var label = name == null ? "" : name + ": ";
            switch (element)
            {
                case Label text:
                    var value = Text(text);
                    return string.IsNullOrWhiteSpace(value) ? (tap != "" && name != null ? tap + name : null) : tap + label + value.Trim().Replace("\n", " | ");
                case Button button:
                    return "[" + (name == null ? "" : name + ": ") + button.Text + "]";
                case Entry entry:
                    return "[" + label + (string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : (entry.IsPassword ? new string('•', entry.Text.Length) : entry.Text)) + (entry.IsReadOnly ? " read-only" : "") + "]";
                case Editor editor:
                    return "[" + label + (string.IsNullOrEmpty(editor.Text) ? "(" + editor.Placeholder + ")" : editor.Text) + "]";
                case CheckBox check:
                    return (check.IsChecked ? "[x] " : "[ ] ") + (name ?? "");
                case Picker picker:
                    return "{" + label + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-") + " of " + string.Join("|", picker.Items) + "}";
                case DatePicker date:
                    return "{" + label + date.Date.ToString("yyyy-MM-dd") + "}";
                case WebView web:
                    return "web" + (name == null ? "" : " " + name) + ": " + WebPages.Text(web);
                case Xamarin.Forms.Maps.Map map:
                    return "map" + (name == null ? "" : " " + name) + ": " + string.Join("; ", map.Pins.Select(p => "pin " + p.Label + " (" + p.Position.Latitude.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture) + "," + p.Position.Longitude.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture) + ")"))
                        + (map.VisibleRegion == null ? "" : "; centre " + map.VisibleRegion.Center.Latitude.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture) + "," + map.VisibleRegion.Center.Longitude.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture))
                        + (map.IsShowingUser ? "; showing you" : "");
                case ZXing.Net.Mobile.Forms.ZXingScannerView scanner:
                    return "(camera " + (scanner.IsScanning ? "scanning" : "off") + ")";
                case View view when tap != "":
                    var image = ImageName(view);
                    return name == null && image == null ? null : "*" + (name ?? "") + (image == null ? "" : "(" + image + ")");
                case Image _:
                case FFImageLoading.Forms.CachedImage _:
                    return name == null ? null : "(" + name + ")";
                default:
                    return null;
            }
        }

        // ---- finding and acting ----

        /// <summary>
        /// The on-screen element with this x:Name, else with this text, else whose text contains
        /// it; an entry also answers to its placeholder. Tabs and the bar's buttons count too.
        /// </summary>
        public static Element Find(string target)
        {
            int nth;
            (target, nth) = Nth(target);
            var chain = VisibleChain();
            var roots = new List<Element>();
            var flyout = chain.OfType<MasterDetailPage>().FirstOrDefault();
            if (flyout != null && flyout.IsPresented)
            {
                roots.Add(flyout.Master);
            }
            roots.Add(chain.LastOrDefault());
            var elements = roots.Where(r => r != null).SelectMany(r => Elements(r)).ToList();
            var names = Names(elements);
            var matches = new Func<Element, bool>[]
            {
                e => names.TryGetValue(e, out var name) && name == target,
                e => Text(e)?.Trim() == target || (e is Entry entry && entry.Placeholder == target) || (e is WebView w && WebPages.HasLink(w, target))
                    || (e is Picker picker && (picker.Title == target || (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null) == target)),
                e => IsTappable(e) && ImageName(e) == target,
                e => Text(e)?.IndexOf(target, StringComparison.CurrentCultureIgnoreCase) >= 0
            };
            foreach (var match in matches)
            {
                var found = elements.Where(match).Skip(nth - 1).FirstOrDefault();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static bool Tap(string target)
        {
            var chain = VisibleChain();
            var tabs = chain.OfType<TabbedPage>().FirstOrDefault();
            var tab = tabs?.Children.FirstOrDefault(t => t.Title == target);
            var flyout = chain.OfType<MasterDetailPage>().FirstOrDefault();
            if (target == "menu" && flyout != null)
            {
                flyout.IsPresented = true;
                return true;
            }
            if (target == "<back")
            {
                return SendBackButtonPressed();
            }
            if (tab != null)
            {
                tabs.CurrentPage = tab;
                return true;
            }
            var element = Find(target);
            if (element == null)
            {
                return false;
            }
            switch (element)
            {
                // Only Clicked is raised for a button; on Android a real touch on a Forms button
                // also raises Pressed and Released around it.
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return true;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return true;
                case WebView web:
                    var href = WebPages.Link(web, target);
                    Browse(web, href, true);
                    return true;
            }
            // A carousel is first swiped to the row the element is in.
            for (var view = element; view != null; view = view.Parent)
            {
                if (_rowOf.TryGetValue(view, out var swiped) && swiped.Item1 is CarouselView carousel)
                {
                    carousel.Position = IndexOf(carousel.ItemsSource, swiped.Item2);
                }
            }
            for (var view = element; view != null; view = view.Parent)
            {
                if (view is View visual && visual.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer gesture)
                {
                    gesture.SendTapped(visual);
                    return true;
                }
                if (_rowOf.TryGetValue(view, out var row))
                {
                    switch (row.Item1)
                    {
                        case ListView list:
                            list.NotifyRowTapped(IndexOf(list.ItemsSource, row.Item2), view.Parent as Cell);
                            return true;
                        case SelectableItemsView items:
                            items.SelectedItem = row.Item2;
                            return true;
                    }
                }
            }
            return false;
        }

        private static int IndexOf(IEnumerable source, object item)
        {
            var index = 0;
            foreach (var x in source)
            {
                if (Equals(x, item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Types into an entry or editor and presses the keyboard's Done key.
        /// </summary>
        /// <summary>
        /// "Name#2" is the second element that answers to Name.
        /// </summary>
        public static (string Name, int Nth) Nth(string target)
        {
            var hash = target.LastIndexOf('#');
            return hash > 0 && int.TryParse(target.Substring(hash + 1), out var n) ? (target.Substring(0, hash), n) : (target, 1);
        }

        public static bool Type(string target, string text)
        {
            switch (Find(target))
            {
                case Entry entry:
                    entry.Text = text;
                    ((IEntryController)entry).SendCompleted();
                    return true;
                case Editor editor:
                    editor.Text = text;
                    ((IEditorController)editor).SendCompleted();
                    return true;
                default:
                    return false;
            }
        }

        public static bool Pick(string target, string value)
        {
            switch (Find(target))
            {
                case Picker picker:
                    var index = picker.Items.IndexOf(value);
                    if (index < 0)
                    {
                        return false;
                    }
                    picker.SelectedIndex = index;
                    return true;
                case DatePicker date:
                    date.Date = DateTime.ParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Scrolls the first list on the page (or the named one) to its last item.
        /// </summary>
        public static bool Scroll(string target)
        {
            var list = string.IsNullOrEmpty(target) ? Elements(VisibleChain().LastOrDefault()).OfType<ItemsView>().FirstOrDefault() : Find(target) as ItemsView;
            if (list == null)
            {
                return false;
            }
            var count = list.ItemsSource?.Cast<object>().Count() ?? 0;
            // The indices come from the item count alone, and nothing moves the list: for 10
            // items, first is 6, centre is 8 and last is 9, and for an empty list last is -1. A
            // real CollectionView reports the indices its renderer measures from the rows laid out
            // on screen.
            list.SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = Math.Max(0, count - 4), CenterItemIndex = Math.Max(0, count - 2), LastVisibleItemIndex = count - 1 });
            return true;
        }

        public static bool Scan(string code, ZXing.BarcodeFormat format)
        {
            var scanner = Elements(VisibleChain().LastOrDefault()).OfType<ZXing.Net.Mobile.Forms.ZXingScannerView>().FirstOrDefault();
            return scanner != null && scanner.Scan(code, format);
        }
    }
}
