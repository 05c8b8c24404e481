/*
 * Carries a plain success flag and error text for API calls. The constructor presets success, so a
 * new instance reports success until a caller sets otherwise.
 */
namespace Obrotro.CloudServices.Identity.Api
{
    public class ApiGenericResult
    {
        public ApiGenericResult()
        {
            // Defaults to success with an empty error string; the Sample below sets ErrorDetails
            // to null instead of "".
            IsSuccessful = true;
            ErrorDetails = "";
        }
        public bool IsSuccessful { get; set; }

        public string ErrorDetails { get; set; }

        internal static ApiGenericResult Sample
        {
            get
            {
                return new ApiGenericResult
                {
                    IsSuccessful = true,
                    ErrorDetails = null
                };
            }
        }
    }
}
