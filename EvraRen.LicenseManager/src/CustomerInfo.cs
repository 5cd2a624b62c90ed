using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace EvraRen.LicenseManager
{
    /// <summary>
    /// The customer a license is requested for and issued to. The request dialog marks each field
    /// that its check refuses; the phone code has no check of its own.
    /// </summary>
    [DataContract]
    public class CustomerInfo
    {
        /// <summary>
        /// One address: no spaces, one @, and a domain with a dot.
        /// </summary>
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public string CompanyName { get; set; }

        [DataMember]
        public string PhoneCode { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Notes { get; set; }

        public bool IsCustomerNameValid()
        {
            return !string.IsNullOrWhiteSpace(CustomerName);
        }

        public bool IsCompanyNameValid()
        {
            return !string.IsNullOrWhiteSpace(CompanyName);
        }

        /// <summary>
        /// Digits, with spaces, dashes, slashes or brackets between them, e.g. "(0)123 456-78".
        /// </summary>
        public bool IsPhoneNumberValid()
        {
            return !string.IsNullOrWhiteSpace(PhoneNumber) && PhoneNumber.Any(char.IsDigit)
                   && PhoneNumber.All(c => char.IsDigit(c) || " -/()".IndexOf(c) >= 0);
        }

        public bool IsEmailValid()
        {
            return Email != null && EmailPattern.IsMatch(Email.Trim());
        }

        /// <summary>
        /// Notes are optional.
        /// </summary>
        public bool IsValid()
        {
            return IsCustomerNameValid() && IsCompanyNameValid() && IsPhoneNumberValid() && IsEmailValid();
        }
    }
}
