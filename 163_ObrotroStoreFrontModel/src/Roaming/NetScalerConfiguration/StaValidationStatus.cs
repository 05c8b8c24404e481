/*
 * A STA URL with the authority id from configuration, the id found for it, a result code and a
 * validity flag.
 */
namespace Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration
{
    public class StaValidationStatus
    {
        public string StaUrl { get; set; }
        public string ConfigurationStaAuthorityId { get; set; }
        public string DetectedStaAuthorityId { get; set; }
        public string ResultCode { get; set; }
        public bool IsValid { get; set; }

        /// <summary>
        /// Leaves every property at its default: strings null and IsValid false.
        /// </summary>
        public StaValidationStatus()
        {
        }

        /// <summary>
        /// This constructor does not set ResultCode, which stays null until it is assigned.
        /// </summary>
        public StaValidationStatus(string staUrl, string configurationStaAuthorityId, string detectedStaAuthorityId, bool isValid)
        {
            StaUrl = staUrl;
            ConfigurationStaAuthorityId = configurationStaAuthorityId;
            DetectedStaAuthorityId = detectedStaAuthorityId;
            IsValid = isValid;
        }
    }
}
