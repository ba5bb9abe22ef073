/*
 * One product review. Rating is a nullable decimal, while CreatedAt is a non-nullable DateTime and
 * holds DateTime.MinValue if never set.
 */
using System;

namespace QuavoRo.DTO
{
    public class ProductReviewDTO
    {
        public string ID { get; set; }

        public string Author { get; set; }

        public string Email { get; set; }

        public decimal? Rating { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
