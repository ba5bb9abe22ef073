/*
 * Wraps an inflated menu header view, colors its background and title from the store theme, and
 * sets its title text.
 */
using Android.Widget;
using Android.Views;
using QuavoRo.Services;

namespace QuavoRo.Droid
{
    public class MenuItemHeaderCell
    {
        #region Services

        ISessionService _sessionService;
        /// <summary>
        /// Resolved from Container on first access and cached afterwards.
        /// </summary>
        public ISessionService SessionService
        {
            get
            {
                if (_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }

                return _sessionService;
            }
        }
            
        #endregion

        #region Constructors

        public MenuItemHeaderCell(View view)
        {
            // View is assigned first because the title lookup below searches inside it.
            View = view;
            view.SetBackgroundColor (SessionService.Store.Theme.MenuBackgroundColor.ConvertToColor ());
            _titleTextView = View.FindViewById<TextView>(Resource.Id.MenuItemHeaderCellTitleTextView);
            _titleTextView.SetTextColor (SessionService.Store.Theme.MenuTextColor.ConvertToColor ());
        }

        #endregion

        #region Controls

        public View View{ get; set; }

        TextView _titleTextView;

        #endregion

        #region Public methods

        /// <summary>
        /// Only the text changes here; the colors are fixed at construction.
        /// </summary>
        public void UpdateData(string title)
        {
            _titleTextView.Text = title;
        }

        #endregion
    }
}
