/*
 * Fills a review row: the four views are found once in the constructor, and UpdateData writes the
 * title, rating, author line and body.
 */
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;

namespace QuavoRo.Droid
{
    /// <summary>
    /// A review row: title, rating, author with the date, and the text.
    /// </summary>
    public class ProductReviewCell
    {
        private TextView _titleTextView;
        private RatingBar _ratingBar;
        private TextView _authorTextView;
        private TextView _bodyTextView;

        public View View { get; set; }

        public ProductReviewCell(View view)
        {
            View = view;
            _titleTextView = View.FindViewById<TextView>(Resource.Id.ProductReviewListCellTitleTextView);
            _ratingBar = View.FindViewById<RatingBar>(Resource.Id.ProductReviewListCellRatingBar);
            _authorTextView = View.FindViewById<TextView>(Resource.Id.ProductReviewListCellAuthorTextView);
            _bodyTextView = View.FindViewById<TextView>(Resource.Id.ProductReviewListCellBodyTextView);
        }

        public void UpdateData(ProductReviewDTO review)
        {
            _titleTextView.Text = review.Title;
            // A review with no rating shows zero stars; the value is cast to float for the rating
            // bar.
            _ratingBar.Rating = (float)(review.Rating ?? 0);
            // The author and the creation date, in the current culture's short date form, are
            // joined by a spaced dash.
            _authorTextView.Text = string.Format("{0} - {1}", review.Author, review.CreatedAt.ToShortDateString());
            _bodyTextView.Text = review.Body;
        }
    }
}
