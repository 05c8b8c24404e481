using System;
using System.Globalization;
using System.Linq;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Extensions;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    [Serializable]
    public class CredentialUpdateInformation
    {
        public string DisplayName { get; private set; }
        public string AuthenticationInfoId { get; private set; }
        public string ExpiryTime { get; private set; }
        public string CredentialUpdateUrl { get; private set; }
        public string TimeRemaining { get; private set; }
        public bool IsExpiryNotificationEnabled { get; private set; }
        public bool IsChangePasswordEnabled { get; private set; }

        /* Constructors */

        /// <summary>
        /// Initializes CredentialUpdateInformation with a single valid or empty CredentialUpdateInfo block in the passed in requestTokenResponse.
        /// </summary>
        /// <param name="requestTokenResponseWithCredentialUpdate"></param>
        public CredentialUpdateInformation(RequestTokenResponseWithCredentialUpdate requestTokenResponseWithCredentialUpdate)
        {
            DisplayName = string.Empty;
            AuthenticationInfoId = string.Empty;
            ExpiryTime = string.Empty;
            TimeRemaining = string.Empty;
            CredentialUpdateUrl = string.Empty;
            IsExpiryNotificationEnabled = false;
            IsChangePasswordEnabled = false;

            if (requestTokenResponseWithCredentialUpdate == null || requestTokenResponseWithCredentialUpdate.CredentialUpdateList == null)
            {
                return;
            }

            // Only ever one - there is a merge in the AuthSvc to ensure this.
            PopulateInfo(requestTokenResponseWithCredentialUpdate);
            return;
        }

        private void PopulateInfo(RequestTokenResponseWithCredentialUpdate requestTokenResponseWithCredentialUpdate)
        {

            var firstCredentialsEntry = requestTokenResponseWithCredentialUpdate.CredentialUpdateList.FirstOrDefault();  // Only on ever...

            if (firstCredentialsEntry == null)
            {
                return;
            }

            DisplayName = firstCredentialsEntry.Name;
            AuthenticationInfoId = firstCredentialsEntry.Id;
            CredentialUpdateUrl = firstCredentialsEntry.UpdateServiceUrl;

            // A missing update URL means no password change, and expiry details are then left at
            // their defaults.
            IsChangePasswordEnabled = !string.IsNullOrEmpty(CredentialUpdateUrl);

            if (!IsChangePasswordEnabled)
            {
                return;
            }

            ExpiryTime = firstCredentialsEntry.Expiry;
            // ExpiryTime is copied as received text and never parsed.
            IsExpiryNotificationEnabled = firstCredentialsEntry.ExpirySpecified;

            /* While the Expiry attribute in the XML is defined as an xs:dateTime,
             * this is actually illegal as it does not have a timezone attached and
             * will not parse.
             *
             * Therefore we use the more lenient TimeRemaining parameter and assume
             * it is accurate to the local clock and in local time. */
            try
            {
                // TimeRemaining holds whole days only: "5.12:30:00" becomes "5", and "0.23:00:00"
                // becomes "0". Zero, negative or unparsable values leave it empty.
                TimeSpan timeRemainingSpan = TimeSpan.Parse(firstCredentialsEntry.TimeRemaining);
                if (timeRemainingSpan.Ticks > 0)
                {
                    TimeRemaining = timeRemainingSpan.Days.ToString(CultureInfo.InvariantCulture);
                }
            }
            catch
            {
            }
        }

        public override String ToString()
        {
            return string.Format("[DisplayName: {0}] [AuthenticationInfoId: {1}] [ExpiryTime: {2}] [TimeRemaining: {3}] [IsChangePasswordEnabled: {4}] [IsExpiryNotificationEnabled: {5}]",
                DisplayName, AuthenticationInfoId, ExpiryTime, TimeRemaining, IsChangePasswordEnabled, IsExpiryNotificationEnabled);
        }
    }
}
