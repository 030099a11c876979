/*
 * Wraps one email address for transport and checks its form locally.
 */
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class EmailAddress
    {
        /// <summary>
        /// The pattern is anchored, so the whole string must be the address.
        /// </summary>
        const string EmailValidationRegex = @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

        public EmailAddress()
        {

        }

        public EmailAddress(string email)
        {
            Email = email;
        }

        [DataMember(Order = 1)]
        public string Email { get; set; }

        /// <summary>
        /// Computed on every read and excluded from serialization, so the receiver must run its own
        /// check.
        /// </summary>
        [IgnoreDataMember]
        public bool IsValid => ValidateEmail(Email);

        private bool ValidateEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email)) return false;
            return Regex.IsMatch(email, EmailValidationRegex);
        }
    }
}
