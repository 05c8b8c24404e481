/*
 * Wraps the core URL validator and translates its result code into a UrlValidationResult that
 * carries a user-facing message from the resources.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
	using Obrotro.DeliveryServices.CoreUtilities;

    /// <summary>
    /// Validates urls based on the DNS names and URIs criteria
    /// </summary>
    public class UrlValidator : Obrotro.DeliveryServices.CoreUtilities.UrlValidator
	{
        /// <summary>
        /// Validates the specified url
        /// </summary>
        /// <param name="urlToValidate"></param>
        /// <returns></returns>
        public UrlValidationResult Validate(string urlToValidate)
        {
            // Equality on UrlValidationResult compares codes only, so callers can test the
            // returned value with == against the static instances, even when a new instance is
            // built below.
            var validationResult = base.Validate(urlToValidate);
            
            switch (validationResult)
            {
                case UrlValidatorResultCode.InvalidHost:
                    return UrlValidationResult.InvalidHost;
                case UrlValidatorResultCode.Invalid:
                    return UrlValidationResult.Invalid;
                case UrlValidatorResultCode.UserInfoNotAllowed:
                    return UrlValidationResult.UserInfoNotAllowed;
                case UrlValidatorResultCode.QueryStringNotAllowed:
                    return UrlValidationResult.QueryStringNotAllowed;
                case UrlValidatorResultCode.FragmentNotAllowed:
                    return UrlValidationResult.FragmentNotAllowed;
                case UrlValidatorResultCode.AlreadyInTheList:
                    // A new instance is built on each call so that its message names the URL that
                    // was rejected.
                    return UrlValidationResult.AlreadyInTheList(urlToValidate);
                case UrlValidatorResultCode.PathNotAllowed:
                    return UrlValidationResult.PathNotAllowed;
                case UrlValidatorResultCode.InvalidScheme:
                    // The message lists the schemes this validator allows, rather than the fixed
                    // HTTP and HTTPS pair used by the parameterless overload.
                    return UrlValidationResult.InvalidScheme(AllowedSchemes);
                case UrlValidatorResultCode.OK:
                    return UrlValidationResult.Valid;
                default:
                    // Any code without a mapping of its own is reported as valid.
                    return UrlValidationResult.Valid;
            }
        }
	}
}
