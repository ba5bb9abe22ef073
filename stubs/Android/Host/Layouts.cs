// Stand-in for the Android platform (see Android.csproj): the layout inflater. It builds views
// from the app's own layout files (Resources/layout/*.xml, embedded in the app assembly): an
// element names a widget (Android.Widget/Views/Webkit) or a view class by its full name; a
// <fragment> holds the fragment class it names; android:id, text, hint, visibility and imeOptions
// are applied.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    /// <summary>
    /// Inflates a layout by finding its XML among the app assembly's embedded resources and
    /// building the view tree recursively, resolving each element name to a type once and caching
    /// it.
    /// </summary>
    public static class Layouts
    {
        private static readonly XNamespace _android = "http://schemas.android.com/apk/res/android";
        private static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type>();

        public static View Inflate(Context context, int resource)
        {
            var name = ResourceTable.NameOf(resource) ?? throw new ArgumentException("No layout resource " + resource);
            var assembly = ResourceTable.AppAssembly;
            var file = assembly.GetManifestResourceNames().FirstOrDefault(r => r.Replace('\\', '/').EndsWith("/" + name + ".xml"))
                ?? throw new ArgumentException("The app has no layout " + name);
            using (var stream = assembly.GetManifestResourceStream(file))
            {
                return Build(context, XDocument.Load(stream).Root);
            }
        }

        private static View Build(Context context, XElement element)
        {
            View view;
            if (element.Name.LocalName == "fragment")
            {
                var fragment = (Fragment)Activator.CreateInstance(TypeOf((string)element.Attribute(_android + "name")));
                view = new FragmentView(context, fragment);
            }
            else
            {
                var type = TypeOf(element.Name.LocalName);
                var withAttributes = type.GetConstructor(new[] { typeof(Context), typeof(Android.Util.IAttributeSet) });
                // The constructor gets null for the attribute set, unlike Android, which passes
                // the element's attributes.
                view = (View)(withAttributes != null ? withAttributes.Invoke(new object[] { context, null }) : Activator.CreateInstance(type, context));
            }
            view.LayoutParameters = new ViewGroup.LayoutParams(Size((string)element.Attribute(_android + "layout_width")), Size((string)element.Attribute(_android + "layout_height")));
            var id = (string)element.Attribute(_android + "id");
            if (id != null)
            {
                view.Id = ResourceTable.Find(id.Substring(id.IndexOf('/') + 1), "id", null);
            }
            var visibility = (string)element.Attribute(_android + "visibility");
            if (visibility != null)
            {
                view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }
            if (view is TextView text)
            {
                text.Text = (string)element.Attribute(_android + "text") ?? text.Text;
                text.Hint = (string)element.Attribute(_android + "hint") ?? text.Hint;
                if ((string)element.Attribute(_android + "imeOptions") == "actionSearch")
                {
                    text.ImeOptions = Android.Views.InputMethods.ImeAction.Search;
                }
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Build(context, child));
            }
            return view;
        }

        /// <summary>
        /// Any fixed size such as a dp value becomes WrapContent here, unlike Android, which uses
        /// that size.
        /// </summary>
        private static int Size(string value) => value == "match_parent" || value == "fill_parent" ? ViewGroup.LayoutParams.MatchParent : ViewGroup.LayoutParams.WrapContent;

        private static Type TypeOf(string name)
        {
            return _types.GetOrAdd(name, n =>
            {
                var candidates = n.Contains('.') ? new[] { n, n.Replace("com.google.android.", "android.") } : new[] { "Android.Widget." + n, "Android.Views." + n, "Android.Webkit." + n };
                return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetTypes())
                    .FirstOrDefault(t => candidates.Any(c => string.Equals(t.FullName, c, StringComparison.OrdinalIgnoreCase)))
                    ?? throw new ArgumentException("No view class " + n);
            });
        }
    }
}
