/*
 * Shows a category list widget: its title in upper case, coloured with the store theme's primary
 * colour, and its categories bound as items of a flex layout.
 */
using System.Threading;
using QuavoRo.DTO;
using QuavoRo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo.UI.Widgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryListWidgetContent
    {
        private ISessionService _sessionService;

        private CategoryListWidgetDTO _categoryListWidget;

        public CategoryListWidgetContent(CategoryListWidgetDTO categoryListWidget)
        {
            this.InitializeComponent();

            _sessionService = Container.Resolve<ISessionService>();

            _categoryListWidget=categoryListWidget;

            // Must run after the DTO and session service are assigned, since it reads both.
            InitializeViewControls();
        }

        public void InitializeViewControls()
        {
            // Upper-cases the title using the current thread's culture.
            WidgetTitleLabel.Text = _categoryListWidget.Title.ToUpper(Thread.CurrentThread.CurrentCulture); 
            WidgetTitleLabel.TextColor = Xamarin.Forms.Color.FromHex(_sessionService.Store.Theme.PrimaryColor);

            // Sets the category list as the layout's item source.
            BindableLayout.SetItemsSource(MainFlexLayout, _categoryListWidget.CategoryList);            
        }
    }
}
