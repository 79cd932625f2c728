using System.Text.RegularExpressions;

namespace EvbeDex.Common.Text
{
    public static class EmailParser
    {
        private static readonly Regex _address = new Regex(@"^[^@\s""<>(),;:]+@[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)*\.[A-Za-z]{2,}$");

        /// <summary>
        /// True for a single address such as user@example.com.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            return email != null && _address.IsMatch(email.Trim());
        }
    }
}
