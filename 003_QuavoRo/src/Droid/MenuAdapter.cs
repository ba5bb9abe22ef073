/*
 * Feeds a fixed six-row navigation menu: home, search, categories, account or login, location(s),
 * and more pages. Rows 3 to 5 depend on the store taken from ISessionService at construction. A
 * row that does not apply is returned as an empty View rather than removed, so Count stays 6 and
 * positions never shift. GetItemViewType mirrors the same conditions, so the list only hands a
 * recycled placeholder back to a row that needs one. Clicks are forwarded through
 * OnTableRowSelected with the row position.
 */
using System;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Views;
using QuavoRo.DTO;
using QuavoRo.Services;
using QuavoRo.UI;

namespace QuavoRo.Droid
{
    public class MenuAdapter : BaseAdapter
    {
        /// <summary>
        /// Two view types let the list recycle empty placeholder rows separately from inflated menu
        /// cells; their number must match ViewTypeCount.
        /// </summary>
        private enum MenuAdapterCellViewType
        {
            MenuItem,
            EmptyView
        }
        StoreDTO _store;
        Activity _activity;
        public MenuAdapter(Activity activity) : base(activity)
        {
            // The store is read once here, so store settings that change later are not reflected
            // until a new adapter is created.
            _store = Container.Resolve<ISessionService>().Store;
            _activity = activity;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Rows carry no data object; callers work from the position alone.
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Menu rows ignore convertView and inflate a fresh menu_item_cell every time; only the
            // empty placeholder rows reuse it.
            if (position == 0)
            {
                MenuItemCell cell = new MenuItemCell(_activity.LayoutInflater.Inflate(Resource.Layout.menu_item_cell, parent, false));
                cell.UpdateData(Lang.Get(LangKey.MENU_HOME_PAGE), Resource.Drawable.home_icon);
                return cell.View;
            }
            else if (position == 1)
            {
                MenuItemCell cell = new MenuItemCell(_activity.LayoutInflater.Inflate(Resource.Layout.menu_item_cell, parent, false));
                cell.UpdateData(Lang.Get(LangKey.MENU_SEARCH_PAGE), Resource.Drawable.search_icon);
                return cell.View;
            }
            else if (position == 2)
            {
                MenuItemCell cell = new MenuItemCell(_activity.LayoutInflater.Inflate(Resource.Layout.menu_item_cell, parent, false));
                cell.UpdateData(Lang.Get(LangKey.MENU_CATEGORIES), Resource.Drawable.categories_icon);
                return cell.View;
            }
            else if (position == 3)
            {
                // Stores with external checkout get an empty placeholder instead of the account
                // row, and GetItemViewType reports EmptyView here, so any convertView passed in is
                // an earlier placeholder.
                if (_store.IsExternalCheckout)
                {
                    return convertView ?? new View(_activity);
                }
                MenuItemCell cell = new MenuItemCell(_activity.LayoutInflater.Inflate(Resource.Layout.menu_item_cell, parent, false));
                var userService = Container.Resolve<IUserService>();
                // The label follows the sign-in state at the moment the row is built: My Account
                // when a customer is loaded, Login otherwise, with the same icon in both cases.
                if (userService.Customer != null)
                {
                    cell.UpdateData(Lang.Get(LangKey.MENU_MY_ACCOUNT_PAGE), Resource.Drawable.account_icon);
                }
                else
                {
                    cell.UpdateData(Lang.Get(LangKey.MENU_LOGIN_PAGE), Resource.Drawable.account_icon);
                }
                return cell.View;
            }

            else if (position == 4)
            {
                // Location count 0 hides the row, 1 uses the singular label, and 2 or more use the
                // plural label.
                if (_store.LocationCount == 0)
                {
                    return convertView ?? new View(_activity);
                }
                MenuItemCell cell = new MenuItemCell(_activity.LayoutInflater.Inflate(Resource.Layout.menu_item_cell, parent, false));
                cell.View.Visibility = ViewStates.Visible;
                if (_store.LocationCount > 1)
                {
                    cell.UpdateData(Lang.Get(LangKey.MENU_LOCATIONS_PAGE), Resource.Drawable.store_icon);
                }
                else
                {
                    cell.UpdateData(Lang.Get(LangKey.MENU_LOCATION_PAGE), Resource.Drawable.store_icon);
                }
                return cell.View;
            }
            else if (position == 5)
            {
                // The More row appears only when the store has at least one page; a null list
                // counts as none.
                if (_store.Pages != null && _store.Pages.Count > 0)
                {
                    MenuItemCell cell = new MenuItemCell(_activity.LayoutInflater.Inflate(Resource.Layout.menu_item_cell, parent, false));
                    cell.UpdateData(Lang.Get(LangKey.MENU_MORE_PAGE), Resource.Drawable.more_icon);
                    cell.View.Visibility = ViewStates.Visible;
                    return cell.View;
                }
                else
                {
                    return convertView ?? new View(_activity);
                }
            }
            // Not reached for positions 0 to 5, the only positions Count allows.
            return null;
        }

        public override int Count
        {
            get
            {
                return 6;
            }
        }

        public override int ViewTypeCount
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Must return EmptyView exactly where GetView returns a placeholder; otherwise a recycled
        /// menu cell could be handed back as a placeholder, or a blank view given to the wrong row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 3)
            {
                if (_store.IsExternalCheckout)
                {
                    return (int)MenuAdapterCellViewType.EmptyView;
                }
                else
                {
                    return (int)MenuAdapterCellViewType.MenuItem;
                }
            }
            else if (position == 4)
            {
                if (_store.LocationCount == 0)
                {
                    return (int)MenuAdapterCellViewType.EmptyView;
                }
                else
                {
                    return (int)MenuAdapterCellViewType.MenuItem;
                }
            }
            else if (position == 5)
            {
                if (_store.Pages != null && _store.Pages.Count > 0)
                {
                    return (int)MenuAdapterCellViewType.MenuItem;
                }
                else
                {
                    return (int)MenuAdapterCellViewType.EmptyView;
                }
            }
            return (int)MenuAdapterCellViewType.MenuItem;
        }

        /// <summary>
        /// Runs the base handling, then raises row selection for the clicked position with no item,
        /// matching GetItem's null.
        /// </summary>
        public override void RowButtonClick(int position)
        {
            base.RowButtonClick(position);
            OnTableRowSelected(position, null);
        }
    }
}
