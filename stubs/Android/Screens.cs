// Stand-in for the Android platform (see Android.csproj): what an activity shows. Its content
// view is built from the app's layout resources (AndroidHost.Layouts); the action bar keeps its
// settings; the options menu is built once the activity first resumes; fragments are the
// <fragment> elements of the layout; a permission request asks the user in a dialog; the date
// picker dialog answers with the date the user typed, else the one it opened with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using AndroidHost;

namespace Android.App
{
    public partial class Activity
    {
        internal Menu OptionsMenu;

        public View ContentView { get; private set; }

        /// <summary>A view laid over the content, such as a sliding menu.</summary>
        public View Decor { get; internal set; }

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public Window Window { get; } = new Window();

        public ActionBar ActionBar { get; } = new ActionBar();

        public FragmentManager FragmentManager => new FragmentManager(this);

        public ScreenOrientation RequestedOrientation { get; set; }

        public void SetContentView(int layoutResID)
        {
            ContentView = Layouts.Inflate(this, layoutResID);
        }

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>
        /// Asks the user, in one dialog, for the permissions not granted yet.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var dialog = new AlertDialog(this) { DialogTitle = "Allow " + ActivityManager.AppLabel + " to use " + string.Join(", ", permissions.Select(p => p.Substring(p.LastIndexOf('.') + 1))) + "?" };
            EventHandler<DialogClickEventArgs> answer(bool allow) => (s, e) =>
            {
                if (allow)
                {
                    ActivityManager.GrantedPermissions.UnionWith(permissions);
                }
                OnRequestPermissionsResult(requestCode, permissions, permissions.Select(ActivityManager.CheckPermission).ToArray());
            };
            dialog.Buttons.Add(("Deny", answer(false), -2));
            dialog.Buttons.Add(("Allow", answer(true), -1));
            dialog.SetCancelable(false);
            dialog.Show();
        }

        internal void PerformCreateOptionsMenu()
        {
            if (OptionsMenu == null)
            {
                OptionsMenu = new Menu();
                OnCreateOptionsMenu(OptionsMenu);
            }
        }

        internal void PerformSaveInstanceState() => OnSaveInstanceState(new Bundle());
    }

    public class ActionBar : Java.Lang.Object
    {
        public bool DisplayHomeAsUp { get; private set; }

        public Drawable Background { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            DisplayHomeAsUp = showHomeAsUp;
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
        }

        public void SetBackgroundDrawable(Drawable d)
        {
            Background = d;
        }
    }

    public class Fragment : Java.Lang.Object
    {
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity _activity;

        public FragmentManager(Activity activity)
        {
            _activity = activity;
        }

        public Fragment FindFragmentById(int id) => (_activity.FindViewById(id) as FragmentView)?.Fragment;
    }

    /// <summary>
    /// The place of a layout's &lt;fragment&gt; in the view tree.
    /// </summary>
    public class FragmentView : View
    {
        public FragmentView(Context context, Fragment fragment) : base(context)
        {
            Fragment = fragment;
        }

        public Fragment Fragment { get; }
    }

    internal class Menu : IMenu
    {
        public List<MenuItem> Items { get; } = new List<MenuItem>();

        public IMenuItem Add(string title)
        {
            var item = new MenuItem { Title = title, ItemId = Items.Count + 1 };
            Items.Add(item);
            return item;
        }
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        public string Title;

        public int ItemId { get; set; }

        public View ActionView { get; private set; }

        public IMenuItem SetActionView(View view)
        {
            ActionView = view;
            return this;
        }

        public void SetShowAsAction(ShowAsAction actionEnum)
        {
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date)
            {
                Date = date;
            }

            public DateTime Date { get; }
        }

        /// <summary>The date shown; the month is 0-based, as Android passes it.</summary>
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
            Buttons.Add(("Cancel", null, -2));
            Buttons.Add(("OK", (s, e) => callBack(this, new DateSetEventArgs(Date)), -1));
        }

        public DateTime Date { get; set; }

        public override string Describe() => "date " + Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " " + base.Describe();
    }
}
