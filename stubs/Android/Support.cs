// Stand-in for the Android support library (see Android.csproj): the view pager (its adapter's
// pages are its children), pull to refresh (a tap on it is the pull), and the recycler view (it
// binds a view holder for every item of its adapter).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue);

        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object objectValue);
    }

    public class ViewPager : ViewGroup
    {
        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }

        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private PagerAdapter _adapter;

        public ViewPager(Context context) : base(context)
        {
        }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                // Every page is instantiated as soon as the adapter is set, whereas Android's
                // ViewPager instantiates only the current page and its neighbours within the
                // offscreen page limit.
                RemoveAllViews();
                _adapter = value;
                CurrentItem = 0;
                for (var i = 0; i < (value?.Count ?? 0); i++)
                {
                    value.InstantiateItem(this, i);
                }
            }
        }

        public int CurrentItem { get; private set; }

        /// <summary>
        /// Here item is not clamped to the adapter's range, and listeners hear OnPageSelected on
        /// every call, even for the page already shown; Android clamps it and announces only a new
        /// page.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            CurrentItem = item;
            foreach (var listener in _listeners.ToArray())
            {
                listener.OnPageSelected(item);
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            _listeners.Add(listener);
        }
    }
}

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        /// <summary>
        /// The user pulls the content down.
        /// </summary>
        public override bool PerformClick()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Owner;

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position) => 0;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged() => Owner?.Bind();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(Android.Views.View itemView)
            {
                ItemView = itemView;
            }

            public Android.Views.View ItemView { get; }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        private Adapter _adapter;

        public RecyclerView(Context context) : base(context)
        {
        }

        public bool HasFixedSize { get; set; }

        public LayoutManager Layout { get; private set; }

        public void AddItemDecoration(ItemDecoration decor)
        {
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            Layout = layout;
        }

        public void SetAdapter(Adapter adapter)
        {
            _adapter = adapter;
            adapter.Owner = this;
            Bind();
        }

        /// <summary>
        /// Here every item gets a new holder at once, and NotifyDataSetChanged rebinds them all
        /// immediately; Android binds only the items on screen and recycles holders.
        /// </summary>
        private void Bind()
        {
            RemoveAllViews();
            for (var i = 0; i < _adapter.ItemCount; i++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(i));
                _adapter.OnBindViewHolder(holder, i);
                AddView(holder.ItemView);
            }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
        }

        public int Orientation { get; }
    }
}
