// Stand-in for the Android platform (see Android.csproj): how the device API sees and acts on a
// native activity. The screen is printed from the view tree: the action bar (up, menu action
// views), then each visible view by its id name; list rows one a line. A target is an id name, a
// text, a hint, a link of a web page or a view class name; "X@right" touches the right edge of X.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace AndroidHost
{
    /// <summary>
    /// Lets the device API read and drive a native activity. Install hands these methods to Phone,
    /// and Print walks the visible view tree into lines. The actions resolve a target with Find,
    /// which prefers views whose id name matches, then tries text, hint, link or class, and takes
    /// the n-th match. Tap climbs from the hit to the nearest clickable ancestor within a list row,
    /// and if there is none it falls back to a list item click.
    /// </summary>
    public static class NativeScreens
    {
        public static void Install()
        {
            Phone.NativeScreen = Print;
            Phone.NativeTap = Tap;
            Phone.NativeHold = Hold;
            Phone.NativeScroll = Scroll;
            Phone.NativeType = Type;
            Phone.NativePick = Pick;
            Phone.NativeScan = Scan;
        }

        private static string Label(View view) => view.Id == -1 ? null : ResourceTable.NameOf(view.Id);

        /// <summary>The view the activity shows: its sliding menu when open, else its content.</summary>
        private static View Shown(Activity activity) => activity.Decor != null && activity.Decor.Visibility == ViewStates.Visible ? activity.Decor : activity.ContentView;

        public static string Print(Activity activity)
        {
            var builder = new StringBuilder();
            var bar = new List<string>();
            if (activity.ActionBar.DisplayHomeAsUp)
            {
                bar.Add("[up]");
            }
            foreach (var item in activity.OptionsMenu?.Items ?? new List<MenuItem>())
            {
                bar.Add("[" + (item.ActionView == null ? item.Title : item.ActionView.GetType().Name + " " + string.Join(" ", Parts(item.ActionView, false))) + "]");
            }
            if (bar.Count > 0)
            {
                builder.AppendLine("bar: " + string.Join(" ", bar));
            }
            if (ActivityManager.Chooser is var (_, _, type))
            {
                builder.AppendLine("chooser: a file of " + type + " (pick file = <path>)");
            }
            if (ZXing.Mobile.MobileBarcodeScanner.Open != null)
            {
                builder.AppendLine(ZXing.Mobile.MobileBarcodeScanner.Open.ToString());
            }
            var shown = Shown(activity);
            if (shown != null)
            {
                foreach (var line in Parts(shown, true))
                {
                    builder.AppendLine(line);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// The visible views of a tree as text; with labels a line each, else short forms for a row.
        /// </summary>
        /// <summary>
        /// A dialog's own view, as a line.
        /// </summary>
        public static string Describe(View view) => string.Join("; ", Parts(view, true));

        private static List<string> Parts(View view, bool labels)
        {
            var parts = new List<string>();
            if (view.Visibility != ViewStates.Visible)
            {
                return parts;
            }
            var label = labels ? Label(view) : null;
            string Named(string kind, string text) => labels ? kind + (label == null ? "" : " " + label) + ": " + text : text;
            switch (view)
            {
                case EditText edit:
                    parts.Add(Named("entry", "\"" + edit.Text + "\"" + (string.IsNullOrEmpty(edit.Hint) ? "" : " (" + edit.Hint + ")")));
                    break;
                case CompoundButton check:
                    parts.Add(Named("check", (check.Checked ? "[x] " : "[ ] ") + check.Text));
                    break;
                case Button button:
                    parts.Add(Named("button", "[" + button.Text + "]"));
                    break;
                case TextView text when !string.IsNullOrEmpty(text.Text):
                    parts.Add(labels && label != null ? label + ": " + text.Text : text.Text);
                    break;
                case ImageView image when image.Source != null:
                    parts.Add(labels ? Named("image", image.Source) : "img " + image.Source.Substring(image.Source.LastIndexOf('/') + 1));
                    break;
                case NumberPicker number:
                    parts.Add(Named("number", number.Value + " (" + number.MinValue + "-" + number.MaxValue + ")"));
                    break;
                case RatingBar rating:
                    parts.Add(Named("rating", rating.Rating.ToString(CultureInfo.InvariantCulture)));
                    break;
                case Spinner spinner:
                    var items = Enumerable.Range(0, spinner.Adapter?.Count ?? 0).Select(i => ItemText(spinner, i)).ToList();
                    parts.Add(Named("picker", (items.Count > 0 ? items[spinner.SelectedItemPosition] : "") + " {" + string.Join("|", items) + "}"));
                    break;
                case WebView web:
                    parts.Add(Named("web", WebPages.Text(web)));
                    break;
                case FragmentView fragment:
                    parts.Add((fragment.Fragment as MapFragment)?.Map.ToString() ?? "fragment");
                    break;
                case ListView list:
                    if (labels)
                    {
                        parts.Add("list" + (label == null ? "" : " " + label) + ":");
                    }
                    for (var i = 0; i < list.Rows.Count; i++)
                    {
                        var row = string.Join(" | ", Parts(list.Rows[i], false));
                        parts.Add(labels ? "  " + i + ": " + row : row);
                    }
                    break;
                case ViewGroup group:
                    if (group is SwipeRefreshLayout && labels)
                    {
                        parts.Add("refresh " + label + " (tap to pull)");
                    }
                    foreach (var child in group.Children.ToList())
                    {
                        parts.AddRange(Parts(child, labels));
                    }
                    break;
            }
            return parts;
        }

        private static string ItemText(AdapterView view, int position)
        {
            var row = view.RawAdapter.GetView(position, null, view);
            return row is TextView text ? text.Text : string.Join(" ", Parts(row, false));
        }

        private class Hit
        {
            public View View;
            public ListView List;
            public int Position;
            public View Row;
        }

        private static IEnumerable<Hit> Walk(View view, ListView list, int position, View row)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return new Hit { View = view, List = list, Position = position, Row = row };
            if (view is ListView inner)
            {
                for (var i = 0; i < inner.Rows.Count; i++)
                {
                    foreach (var hit in Walk(inner.Rows[i], inner, i, inner.Rows[i]))
                    {
                        yield return hit;
                    }
                }
            }
            else if (view is ViewGroup group)
            {
                foreach (var child in group.Children.ToList())
                {
                    foreach (var hit in Walk(child, list, position, row))
                    {
                        yield return hit;
                    }
                }
            }
        }

        private static bool Matches(View view, string target)
        {
            return Label(view) == target || view.GetType().Name == target
                || (view is TextView text && (text.Text?.Trim() == target || ((view is EditText || string.IsNullOrEmpty(text.Text)) && text.Hint == target)))
                || (view is WebView web && WebPages.HasLink(web, target));
        }

        /// <summary>
        /// The view a target names, the n-th of them for "target#n".
        /// </summary>
        private static Hit Find(Activity activity, string target, View root = null)
        {
            var roots = new List<View>();
            if ((root ?? Shown(activity)) != null)
            {
                roots.Add(root ?? Shown(activity));
            }
            roots.AddRange((activity.OptionsMenu?.Items ?? new List<MenuItem>()).Where(i => i.ActionView != null).Select(i => i.ActionView));
            var hits = roots.SelectMany(r => Walk(r, null, -1, null)).ToList();
            int nth;
            (target, nth) = FormsHost.Nth(target);
            var byLabel = hits.Where(h => Label(h.View) == target).ToList();
            return (byLabel.Count > 0 ? byLabel : hits.Where(h => Matches(h.View, target)).ToList()).Skip(nth - 1).FirstOrDefault();
        }

        public static bool Tap(Activity activity, string target)
        {
            var scanner = ZXing.Mobile.MobileBarcodeScanner.Open;
            if (scanner != null)
            {
                if (target == scanner.CancelButtonText)
                {
                    scanner.Deliver(null);
                }
                return target == scanner.CancelButtonText;
            }
            if (target == "up" && activity.ActionBar.DisplayHomeAsUp)
            {
                activity.OnOptionsItemSelected(new MenuItem { ItemId = Android.Resource.Id.Home });
                return true;
            }
            var right = target.EndsWith("@right");
            var hit = Find(activity, right ? target.Substring(0, target.Length - 6) : target);
            if (hit == null)
            {
                return false;
            }
            if (right)
            {
                return hit.View.PerformTouch(hit.View.Width - 10);
            }
            if (hit.View is WebView web)
            {
                return web.TapLink(target);
            }
            if (hit.View is EditText field)
            {
                return field.RequestFocus();
            }
            for (var view = hit.View; view != null && view != hit.Row?.Parent; view = view.Parent)
            {
                if (view.HasClickHandler || view is CompoundButton || view is SwipeRefreshLayout)
                {
                    return view.PerformClick();
                }
                if (view == hit.Row)
                {
                    break;
                }
            }
            if (hit.List != null)
            {
                hit.List.PerformItemClick(hit.Position);
                return true;
            }
            return false;
        }

        public static bool Hold(Activity activity, string target)
        {
            var hit = Find(activity, target);
            return hit?.List != null && hit.List.PerformItemLongClick(hit.Position);
        }

        /// <summary>
        /// Scrolls the first list of the screen (or the named one) to its end.
        /// </summary>
        public static bool Scroll(Activity activity, string target)
        {
            var shown = Shown(activity);
            var list = string.IsNullOrEmpty(target) ? (shown == null ? null : Walk(shown, null, -1, null).Select(h => h.View).OfType<ListView>().FirstOrDefault()) : Find(activity, target)?.View as ListView;
            list?.ScrollToEnd();
            return list != null;
        }

        /// <summary>
        /// Types into an entry (by id name, hint or text), then presses the keyboard's action key.
        /// </summary>
        public static bool Type(Activity activity, string target, string text)
        {
            var dialog = ActivityManager.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                return false;
            }
            if (Find(activity, target)?.View is EditText edit)
            {
                edit.Text = text;
                edit.PerformEditorAction();
                edit.PerformKey(Keycode.Enter);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks an item of a picker or a number picker, or a date (yyyy-MM-dd) in a date dialog.
        /// </summary>
        public static bool Pick(Activity activity, string target, string value)
        {
            if (target == "file" && ActivityManager.Chooser is var (caller, requestCode, _))
            {
                ActivityManager.Chooser = null;
                caller.PerformActivityResult(requestCode, Result.Ok, new Intent().SetData(ContentResolver.Share(value)));
                return true;
            }
            var dialog = ActivityManager.Dialogs.LastOrDefault();
            if (dialog is DatePickerDialog date)
            {
                if (!DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var picked))
                {
                    return false;
                }
                date.Date = picked;
                return true;
            }
            var hit = dialog is AlertDialog alert && alert.View == null ? null : Find(activity, target, (dialog as AlertDialog)?.View);
            switch (hit?.View)
            {
                case Spinner spinner:
                    var index = Enumerable.Range(0, spinner.Adapter?.Count ?? 0).FirstOrDefault(i => ItemText(spinner, i) == value, -1);
                    if (index < 0)
                    {
                        return false;
                    }
                    spinner.SetSelection(index);
                    return true;
                case NumberPicker number when int.TryParse(value, out var n) && n >= number.MinValue && n <= number.MaxValue:
                    number.Value = n;
                    return true;
                default:
                    return false;
            }
        }

        public static bool Scan(string code)
        {
            var scanner = ZXing.Mobile.MobileBarcodeScanner.Open;
            if (scanner == null)
            {
                return false;
            }
            scanner.Deliver(code);
            return true;
        }
    }
}
