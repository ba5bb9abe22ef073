/*
 * Fills a review list cell from a product review each time its binding context is set, hiding the
 * title, body and author labels when their text is blank. It also adds a rating control and writes
 * the creation date.
 */
using QuavoRo.DTO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductReviewViewCell : ViewCell
    {
        public ProductReviewViewCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                // The direct cast throws if the binding context is any type other than
                // ProductReviewDTO.
                var data = (ProductReviewDTO)BindingContext;

                if (!string.IsNullOrWhiteSpace(data.Title))
                    TitleLabel.Text = data.Title;
                else
                    TitleLabel.IsVisible = false;

                this.AuthorRatingLayout.Children.Add(new RatingControl((double)data.Rating.Value));

                if (!string.IsNullOrWhiteSpace(data.Body))
                    BodyLabel.Text = data.Body;
                else
                    BodyLabel.IsVisible = false;

                if (!string.IsNullOrWhiteSpace(data.Author))
                    AuthorLabel.Text = data.Author;
                else
                    AuthorLabel.IsVisible = false;
                // The date has no leading zero on the day, the month as a short name in the
                // current culture, and a four-digit year.
                CreatedDateLabel.Text = data.CreatedAt.ToString("d MMM yyyy");
            }
        }
    }
}
