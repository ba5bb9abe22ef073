// Stand-in for the Android platform (see Android.csproj): the view system. Views keep their state
// and raise their events when the device host acts on them; nothing is drawn or measured.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string CallPhone = "android.permission.CALL_PHONE";
        }
    }

    /// <summary>
    /// The framework's own resources.
    /// </summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 0x0102002c;
        }

        public static class Layout
        {
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public interface IAttributeSet
    {
    }

    /// <summary>
    /// The screen of a common phone: 1080 pixels wide at three pixels a dp.
    /// </summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; } = 3f;

        public int WidthPixels { get; } = 1080;
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2,
        TextFlagMultiLine = 0x20000
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum ShowAsAction
    {
        Never = 0,
        Always = 2
    }

    public enum SoftInput
    {
        AdjustPan = 0x20
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum Keycode
    {
        Enter = 66
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEventActions Action { get; set; }
    }

    public class MotionEvent : Java.Lang.Object
    {
        private readonly float _x;

        public MotionEvent(MotionEventActions action, float x)
        {
            Action = action;
            _x = x;
        }

        public MotionEventActions Action { get; }

        public float GetX() => _x;
    }

    public class View : Java.Lang.Object
    {
        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(MotionEvent e)
            {
                Event = e;
            }

            public MotionEvent Event { get; }

            public bool Handled { get; set; }
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(Keycode keyCode, KeyEvent e)
            {
                KeyCode = keyCode;
                Event = e;
            }

            public Keycode KeyCode { get; }

            public KeyEvent Event { get; }

            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        private IOnClickListener _clickListener;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, Android.Util.IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, Android.Util.IAttributeSet attrs, int defStyle) : this(context)
        {
        }

        public Context Context { get; }

        public int Id { get; set; } = -1;

        public Java.Lang.Object Tag { get; set; }

        public virtual ViewStates Visibility { get; set; }

        public Drawable Background { get; set; }

        public Color BackgroundColor { get; private set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public ViewGroup Parent { get; internal set; }

        /// <summary>A phone screen's width in pixels; views are not measured.</summary>
        public int Width => 1080;

        public int Height { get; set; }

        public int Bottom => Height;

        public int PaddingTop { get; set; }

        public int PaddingBottom { get; set; }

        public int MeasuredHeightAndState => Height;

        public int MinimumHeight { get; private set; }

        /// <summary>
        /// Always null here, whereas on Android a view attached to a window returns that window's
        /// token.
        /// </summary>
        public IBinder WindowToken => null;

        public event EventHandler Click;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<KeyEventArgs> KeyPress;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary>True when tapping the view does something.</summary>
        public bool HasClickHandler => Click != null || _clickListener != null || Touch != null;

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual View FindViewById(int id) => Id == id ? this : null;

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        public void SetMinimumHeight(int minHeight)
        {
            MinimumHeight = minHeight;
        }

        public void SetOnClickListener(IOnClickListener listener)
        {
            _clickListener = listener;
        }

        /// <summary>
        /// Raises FocusChange with true and returns true whatever the view's visibility or
        /// focusability, and no other view is told it lost focus; Android returns false for a view
        /// that cannot take focus.
        /// </summary>
        public bool RequestFocus()
        {
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        /// <summary>
        /// Does nothing in this stub, while Android scrolls the view's content.
        /// </summary>
        public void ScrollTo(int x, int y)
        {
        }

        /// <summary>
        /// Only Bottom is set, to Height; Android fills all four sides from the view's position in
        /// its parent.
        /// </summary>
        public void GetHitRect(Rect outRect)
        {
            outRect.Bottom = Height;
        }

        public bool GetLocalVisibleRect(Rect r)
        {
            r.Bottom = Height;
            return Visibility == ViewStates.Visible;
        }

        /// <summary>
        /// Does nothing here, so measured sizes never change, unlike Android.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        /// <summary>
        /// The user taps the view: its touch handler sees the touch first, then click handlers.
        /// </summary>
        public virtual bool PerformClick()
        {
            // Android's PerformClick calls only the click listener and never the touch listener;
            // here a Touch handler first gets a single Up event at the view's middle, and setting
            // Handled keeps the click handlers from running.
            if (Touch != null)
            {
                var down = new TouchEventArgs(new MotionEvent(MotionEventActions.Up, Width / 2f));
                Touch(this, down);
                if (down.Handled)
                {
                    return true;
                }
            }
            if (Click == null && _clickListener == null)
            {
                return false;
            }
            Click?.Invoke(this, EventArgs.Empty);
            _clickListener?.OnClick(this);
            return true;
        }

        /// <summary>
        /// The user touches the view at x pixels from its left edge.
        /// </summary>
        public bool PerformTouch(float x)
        {
            var args = new TouchEventArgs(new MotionEvent(MotionEventActions.Up, x));
            Touch?.Invoke(this, args);
            return args.Handled;
        }

        public void PerformKey(Keycode keyCode)
        {
            KeyPress?.Invoke(this, new KeyEventArgs(keyCode, new KeyEvent { Action = KeyEventActions.Down }));
        }
    }

    public class ViewGroup : View
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context)
        {
        }

        public ViewGroup(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context)
        {
        }

        public IReadOnlyList<View> Children => _children;

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => _children[index];

        public virtual void AddView(View child)
        {
            // A child that already has a parent is moved here, while Android throws
            // IllegalStateException until the child has been removed from its old parent.
            child.Parent?.RemoveView(child);
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View view)
        {
            if (_children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children.ToList())
            {
                RemoveView(child);
            }
        }

        public override View FindViewById(int id) => base.FindViewById(id) ?? _children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    /// <summary>
    /// Builds views from the app's layout resources.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = AndroidHost.Layouts.Inflate(_context, resource);
            if (attachToRoot && root != null)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }

        View ActionView { get; }

        IMenuItem SetActionView(View view);

        void SetShowAsAction(ShowAsAction actionEnum);
    }

    public interface IMenu
    {
        IMenuItem Add(string title);
    }

    public class Window : Java.Lang.Object
    {
        public SoftInput SoftInputMode { get; private set; }

        public void SetSoftInputMode(SoftInput mode)
        {
            SoftInputMode = mode;
        }

        public void SetBackgroundDrawable(Drawable drawable)
        {
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Done = 6,
        Search = 3
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0
    }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}
