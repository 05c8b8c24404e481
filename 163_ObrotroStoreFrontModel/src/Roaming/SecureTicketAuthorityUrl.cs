using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class SecureTicketAuthorityUrl : IConfigObject
    {
        /// <summary>
        /// This is the GUID part of the id which is linked to the "id" attribute we save with published apps
        /// </summary>
        public string AuthorityId { get; set; }
        
        public string StaUrl { get; set; }
        
        public bool StaValidationEnabled { get; set; }
        
        public string StaValidationSecret { get; set; }

        /// <summary>
        /// The validation secret defaults to an empty string, and AuthorityId stays null unless the
        /// other overload is used.
        /// </summary>
        public SecureTicketAuthorityUrl(string url, bool validationEnabled = false, string validationSecret = "")
        {
            StaUrl = url;
            StaValidationEnabled = validationEnabled;
            StaValidationSecret = validationSecret;
        }

        public SecureTicketAuthorityUrl(string authorityId, string url, bool validationEnabled = false, string validationSecret = "")
            : this(url, validationEnabled, validationSecret)
        {
            AuthorityId = authorityId;
        }

        /// <summary>
        /// All members are strings or a bool, so building a new instance is a deep copy.
        /// </summary>
        public SecureTicketAuthorityUrl Clone()
        {
            return new SecureTicketAuthorityUrl(AuthorityId, StaUrl, StaValidationEnabled, StaValidationSecret);
        }

        /// <summary>
        /// Returns the string representation of the urls appended by the validation information
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Null URL and secret become empty, so a default entry prints as ",False,".
            return (StaUrl ?? string.Empty) + "," + StaValidationEnabled + "," + (StaValidationSecret ?? string.Empty);
        }
    }
}
