using Android.Content;
using Android.OS;
using Android.Widget;
using QuavoRo.Services;
using SlidingMenuSharp;

namespace QuavoRo.Droid
{
    /// <summary>
    /// A screen with the side menu: a header with the store's name, which opens About, over the
    /// MenuAdapter rows (home, search, categories, account or login, location(s), more).
    /// </summary>
    public class BaseSlidingScreen : BaseScreen
    {
        private MenuAdapter _menuAdapter;

        public SlidingMenu SlidingMenu { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var menuView = LayoutInflater.Inflate(Resource.Layout.sliding_menu, null);
            var headerCell = new MenuItemHeaderCell(menuView.FindViewById(Resource.Id.SlidingMenuHeaderLinearLayout));
            headerCell.UpdateData(SessionService.Store.Name);
            // The header, as the Forms menu's info image, opens the page about the store.
            headerCell.View.Click += (sender, e) =>
            {
                SlidingMenu.ShowContent();
                StartActivity(new Intent(this, typeof(AboutScreen)));
            };

            _menuAdapter = new MenuAdapter(this);
            _menuAdapter.TableRowSelected += HandleMenuRowSelected;
            var menuListView = menuView.FindViewById<ListView>(Resource.Id.SlidingMenuListView);
            menuListView.ItemClick += (sender, e) =>
            {
                _menuAdapter.RowButtonClick(e.Position);
            };
            menuListView.Adapter = _menuAdapter;

            SlidingMenu = new SlidingMenu(this);
            SlidingMenu.Menu = menuView;
            SlidingMenu.AttachToActivity(this, SlidingMenu.SlidingContent);
        }

        /// <summary>
        /// The rows are made again, so the account row follows a login or logout made meanwhile.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            _menuAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// The rows follow MenuAdapter's order; the account row opens the summary when a customer
        /// is logged in, and the location row the only location's detail when there is one.
        /// </summary>
        private void HandleMenuRowSelected(object sender, int rowIndex, object data)
        {
            SlidingMenu.ShowContent();

            Intent intent;
            switch (rowIndex)
            {
                case 0:
                    intent = new Intent(this, typeof(HomeScreen));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    break;
                case 1:
                    intent = new Intent(this, typeof(ProductSearchScreen));
                    break;
                case 2:
                    intent = new Intent(this, typeof(CategoryListScreen));
                    break;
                case 3:
                    intent = new Intent(this, Container.Resolve<IUserService>().Customer != null ? typeof(AccountSummaryScreen) : typeof(AccountLandingScreen));
                    break;
                case 4:
                    intent = new Intent(this, SessionService.Store.LocationCount > 1 ? typeof(LocationListScreen) : typeof(LocationDetailScreen));
                    break;
                default:
                    intent = new Intent(this, typeof(MoreScreen));
                    break;
            }
            StartActivity(intent);
        }
    }
}
