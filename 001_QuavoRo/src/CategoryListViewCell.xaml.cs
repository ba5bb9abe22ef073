/*
 * Shows one category in a list row, either as a full-width image or as a text label. The image
 * form is used only while root categories are listed and the category has an image; otherwise the
 * category name is shown. In image mode the cell waits for its layout to be sized, then scales the
 * image height from the layout width and re-measures the row.
 */
using QuavoRo.DTO;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryListViewCell : ViewCell
    {
        private CategoryDTO _category;

        public CategoryListViewCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                // The cast expects every binding context to be a CategoryDTO; any other type
                // throws InvalidCastException.
                _category = (CategoryDTO)BindingContext;

                if (CategoriesPage.IsRootCategories && (_category.Image != null))
                {
                    this.ImageLayout.IsVisible = true;
                    this.NameLayout.IsVisible = false;
                    this.MainImage.Source = ImageSource.FromUri(new Uri(_category.Image.Url));
                    // Sizing is deferred to SizeChanged because the layout width is not known
                    // until layout has run.
                    ViewCellMainLayout.SizeChanged += ViewCellMainLayout_SizeChanged;
                }
                else
                {
                    this.ImageLayout.IsVisible = false;
                    this.NameLayout.IsVisible = true;
                    this.NameLabel.Text = _category.Name;

                    if (_category.ID == null)
                    {
                        // Categories with a null ID get bold, black, 14-point text.
                        this.NameLabel.TextColor = Xamarin.Forms.Color.FromHex("000000");
                        this.NameLabel.FontSize = 14;
                        this.NameLabel.FontAttributes = FontAttributes.Bold;
                    }
                }
            }
        }

        void ViewCellMainLayout_SizeChanged(object sender, EventArgs e)
        {
            // Width is checked because it is not positive before the layout has been measured.
            if (ViewCellMainLayout.Width > 0 && (_category.Image != null))
            {
                this.MainImage.WidthRequest = ViewCellMainLayout.Width;
                // The layout width divided by 600 sets the scale for the image height: a width of
                // 300 and an image height of 400 give 0.5 × 400 = 200.
                this.MainImage.HeightRequest = (ViewCellMainLayout.Width / 600) * _category.Image.Height;
                // Asks the list to re-measure this cell so the new image height changes the row
                // height.
                ForceUpdateSize();
            }
        }
    }
}
