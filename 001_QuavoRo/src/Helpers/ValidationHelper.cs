using System.Text.RegularExpressions;

namespace QuavoRo.Helpers
{
    public static class ValidationHelper
    {
        /// <summary>
        /// A local part, one "@" and a domain with at least one dot, with no spaces.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
