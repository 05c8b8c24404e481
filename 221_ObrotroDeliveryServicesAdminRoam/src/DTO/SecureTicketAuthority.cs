/*
 * Holds one STA URL with its validation flag and secret. The URL can be set only at construction,
 * while the flag and secret stay settable. NewSTA forwards all three values to the constructor.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public class SecureTicketAuthority
    {

        /// <summary>
        /// When omitted, validation is off and the secret is an empty string.
        /// </summary>
        public SecureTicketAuthority(string staUrl, bool validationEnable = false, string secret = "")
        {
            StaUrl = staUrl;
            StaValidationEnabled = validationEnable;
            StaValidationSecret = secret;
        }

        public static SecureTicketAuthority NewSTA(string staUrl, bool validationEnable, string secret)
        {
            return new SecureTicketAuthority(staUrl, validationEnable, secret);
        }

        public string StaUrl { get; private set; }

        public bool StaValidationEnabled { get; set; }

        public string StaValidationSecret { get; set; }
    }
}
