/*
 * A PowerShell argument check for cloud service URLs that accepts either Uri or string values.
 * Strings are parsed into Uri objects, every address must pass the URL validator and have a path,
 * and anything else raises an out-of-range argument error.
 */
namespace Obrotro.StoreFront.Cloud.Authorization.Validators
{
    using System;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.CoreUtilities;

    /// <summary>
    /// Validates the value of a parameter
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ValidateCloudServiceUrlAttribute : ValidateArgumentsAttribute
    {
        /// <summary>
        /// Validates the specified argument object.
        /// </summary>
        /// <param name="arguments">The argument object to validate.</param>
        /// <param name="engineIntrinsics">The engine intrinsics.</param>
        protected override void Validate(object arguments, EngineIntrinsics engineIntrinsics)
        {
            var uris = arguments as Uri[];
            
            // A string[] overrides the Uri[] cast; if the argument is neither type, uris stays
            // null and the method falls through to the throw.
            var urls = arguments as string[];
            if (urls != null)
            {
                // new Uri throws on a relative or malformed string, and that exception leaves
                // Validate as it is.
                uris = urls.Select(url => new Uri(url)).ToArray();
            }

            if (uris != null)
            {
                var validator = new UrlValidator { AllowFragment = false, AllowedSchemes = new[] { "https" } };
                // All is true for an empty array, so an empty list passes here and must be blocked
                // by ValidateNotNullOrEmpty instead.
                if (uris.All(uri => validator.Validate(uri.AbsoluteUri) == UrlValidatorResultCode.Success && !String.IsNullOrEmpty(uri.AbsolutePath)))
                {
                    return;
                }
            }
            
            throw new PSArgumentOutOfRangeException("Service url must an 'https' address with at least one path component, no user or fragment specifier");
        }
    }
}
