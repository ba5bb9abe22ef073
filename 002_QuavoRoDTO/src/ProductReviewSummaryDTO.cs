/*
 * Review overview with nullable average rating, an int Count set apart from Reviews, and the
 * reviews.
 */
using System.Collections.Generic;

namespace QuavoRo.DTO
{
    public class ProductReviewSummaryDTO
    {
        public decimal? AverageRating { get; set; }

        public int Count { get; set; }

        public List<ProductReviewDTO> Reviews { get; set; }
    }
}
