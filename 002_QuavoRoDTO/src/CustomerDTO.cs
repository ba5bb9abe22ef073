using System;

namespace QuavoRo.DTO
{
    /// <summary>
    /// Signed-in customer; Gender is 1 for male, 2 for female, null when not given.
    /// </summary>
    public class CustomerDTO
    {
        public string ID { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Phone { get; set; }

        public int? Gender { get; set; }

        public DateTime? BirthDate { get; set; }

        public bool IsMarketingAllowed { get; set; }
    }
}
