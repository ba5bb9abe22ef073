// Stand-in for the Android platform (see Android.csproj): the widgets. They keep their text,
// checks and selections, raise their events when the device host acts on them, and lists take
// their rows from their adapters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(ImeAction actionId)
            {
                ActionId = actionId;
            }

            public ImeAction ActionId { get; }

            public bool Handled { get; set; }
        }

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context)
        {
        }

        public string Text { get; set; } = "";

        public string Hint { get; set; }

        /// <summary>
        /// A fixed colour that nothing here changes, while Android takes it from the theme or from
        /// SetHintTextColor.
        /// </summary>
        public ColorStateList HintTextColors { get; } = new ColorStateList(unchecked((int)0xff999999));

        public Color TextColor { get; private set; }

        public float TextSize { get; private set; }

        public InputTypes InputType { get; set; }

        public PaintFlags PaintFlags { get; set; }

        public int CompoundDrawablePadding { get; set; }

        /// <summary>The keyboard's action key for this field.</summary>
        public ImeAction ImeOptions { get; set; } = ImeAction.Done;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }

        /// <summary>
        /// The unit is ignored and TextSize reads back the number as given; Android converts it to
        /// pixels, so 14 in Sp would read back as 42 at this stub's density of 3 with the default
        /// font scale.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = size;
        }

        /// <summary>
        /// Empty: the drawables are not kept here, unlike Android.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
        }

        /// <summary>The user presses the keyboard's action key.</summary>
        public void PerformEditorAction()
        {
            // ImeOptions starts as Done here, so the event carries Done unless it was set, whereas
            // an Android field has no action by default.
            EditorAction?.Invoke(this, new EditorActionEventArgs(ImeOptions));
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context)
        {
        }
    }

    public class CompoundButton : Button
    {
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        private bool _checked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Returns true even when no click handler ran, whereas Android's CompoundButton returns
        /// what the base click returned; a Touch handler that sets Handled still leaves the new
        /// check state in place.
        /// </summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            return true;
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context)
        {
        }

        /// <summary>What the view shows: a resource name, an image URL or "bitmap".</summary>
        public string Source { get; set; }

        public Color? ColorFilter { get; private set; }

        public void SetImageBitmap(Bitmap bitmap)
        {
            Source = "bitmap";
        }

        public void SetImageResource(int resId)
        {
            Source = AndroidHost.ResourceTable.NameOf(resId);
        }

        public void SetImageDrawable(Drawable drawable)
        {
            Source = drawable == null ? null : "drawable";
        }

        public void SetColorFilter(Color color)
        {
            ColorFilter = color;
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        public RelativeLayout(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }
    }

    public interface IAdapter
    {
        int Count { get; }

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public abstract int Count { get; }

        public virtual int ViewTypeCount => 1;

        public event EventHandler DataSetChanged;

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual int GetItemViewType(int position) => 0;

        public void NotifyDataSetChanged()
        {
            DataSetChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Rows of text, one per item.
    /// </summary>
    public class ArrayAdapter : BaseAdapter
    {
        private readonly Context _context;
        private readonly IList _items;

        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            _context = context;
            _items = objects;
        }

        public override int Count => _items.Count;

        /// <summary>
        /// Gives the item's text rather than the item itself, which Android returns; a null item
        /// gives null.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => _items[position]?.ToString();

        public override long GetItemId(int position) => position;

        /// <summary>
        /// The row resource passed to the constructor and convertView are ignored: each call makes
        /// a new TextView, while Android inflates that resource and reuses convertView.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(_context) { Text = _items[position]?.ToString() };

        public void SetDropDownViewResource(int resource)
        {
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, objects.ToList())
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, objects.ToList())
        {
        }
    }

    public class AdapterView : ViewGroup
    {
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }

            public bool Handled { get; set; } = true;
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public AdapterView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public virtual IAdapter RawAdapter => null;

        public void PerformItemClick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        }

        /// <summary>
        /// Returns true whenever a handler is attached, whatever it sets in Handled; Android
        /// returns the handler's answer.
        /// </summary>
        public bool PerformItemLongClick(int position)
        {
            if (ItemLongClick == null)
            {
                return false;
            }
            ItemLongClick(this, new ItemLongClickEventArgs(position));
            return true;
        }

        protected void RaiseItemSelected(int position)
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
        }
    }

    public class AbsListView : AdapterView
    {
        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(int firstVisibleItem, int visibleItemCount)
            {
                FirstVisibleItem = firstVisibleItem;
                VisibleItemCount = visibleItemCount;
            }

            public int FirstVisibleItem { get; }

            public int VisibleItemCount { get; }
        }

        public AbsListView(Context context) : base(context)
        {
        }

        public event EventHandler<ScrollEventArgs> Scroll;

        /// <summary>
        /// The finger scrolls the list to its end: its last four rows show.
        /// </summary>
        public void ScrollToEnd()
        {
            var count = RawAdapter?.Count ?? 0;
            Scroll?.Invoke(this, new ScrollEventArgs(Math.Max(0, count - 4), Math.Min(count, 4)));
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        private IListAdapter _adapter;
        private List<View> _rows;

        public IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter is BaseAdapter old)
                {
                    old.DataSetChanged -= Invalidate;
                }
                _adapter = value;
                if (value is BaseAdapter adapter)
                {
                    adapter.DataSetChanged += Invalidate;
                }
                _rows = null;
            }
        }

        public override IAdapter RawAdapter => Adapter;

        /// <summary>
        /// The rows the list shows: its adapter's views, made again after the data changed.
        /// </summary>
        public IReadOnlyList<View> Rows
        {
            get
            {
                if (_rows == null && _adapter != null)
                {
                    _rows = new List<View>();
                    for (var i = 0; i < _adapter.Count; i++)
                    {
                        _rows.Add(_adapter.GetView(i, null, this));
                    }
                }
                return (IReadOnlyList<View>)_rows ?? new View[0];
            }
        }

        private void Invalidate(object sender, EventArgs e)
        {
            _rows = null;
        }

        public int DividerHeight { get; set; }
    }

    public class Spinner : AdapterView
    {
        private ISpinnerAdapter _adapter;

        public Spinner(Context context) : base(context)
        {
        }

        public int SelectedItemPosition { get; private set; }

        public override IAdapter RawAdapter => _adapter;

        private bool _layoutPending;

        /// <summary>
        /// As on Android, the selected item (the first unless set) is announced once the spinner
        /// is laid out.
        /// </summary>
        public ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                SelectedItemPosition = 0;
                if (value != null && value.Count > 0 && !_layoutPending)
                {
                    _layoutPending = true;
                    AndroidHost.UiLoop.Post(() =>
                    {
                        _layoutPending = false;
                        RaiseItemSelected(SelectedItemPosition);
                    });
                }
            }
        }

        public void SetSelection(int position)
        {
            SetSelection(position, false);
        }

        public void SetSelection(int position, bool animate)
        {
            if (position != SelectedItemPosition)
            {
                SelectedItemPosition = position;
                if (!_layoutPending)
                {
                    AndroidHost.UiLoop.Post(() => RaiseItemSelected(position));
                }
            }
        }
    }

    public class NumberPicker : LinearLayout
    {
        public NumberPicker(Context context) : base(context)
        {
        }

        private int _value;

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        /// <summary>
        /// Always within MinValue and MaxValue, as the picker shows it.
        /// </summary>
        public int Value
        {
            get => Math.Min(Math.Max(_value, MinValue), MaxValue);
            set => _value = value;
        }
    }

    public class RatingBar : View
    {
        public RatingBar(Context context) : base(context)
        {
        }

        public float Rating { get; set; }
    }
}
