/*
 * Shows a filter value's name and a checked or unchecked box image, refreshing both whenever the
 * cell's binding context changes.
 */
using QuavoRo.DTO;
using QuavoRo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterValueListViewCell : ViewCell
    {
        #region Fields
        private ISessionService _sessionService;
        #endregion

        #region Properties
        public ISessionService SessionService
        {
            get
            {
                if (_sessionService == null)
                {
                    // Resolved from the container on first access and cached, so later reads reuse
                    // that instance.
                    _sessionService = Container.Resolve<ISessionService>();
                }
                return _sessionService;
            }
        }
        #endregion

        #region Constructors
        public FilterValueListViewCell()
        {
            InitializeComponent();
        }
        #endregion

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context leaves the previous name and image visibility unchanged.
            if (BindingContext != null)
            {
                // A direct cast, so a binding context that isn't a FilterValueDTO throws
                // InvalidCastException.
                var context = (FilterValueDTO)BindingContext;

                ValueName.Text = context.Name;

                // Exactly one of the two images is made visible, so the box shows either checked
                // or unchecked.
                if(context.Selected)
                {
                    CheckedRectangleImage.IsVisible = true;
                    RectangleImage.IsVisible = false;
                }
                else
                {
                    CheckedRectangleImage.IsVisible = false;
                    RectangleImage.IsVisible = true;
                }
            }
        }
    }
}
