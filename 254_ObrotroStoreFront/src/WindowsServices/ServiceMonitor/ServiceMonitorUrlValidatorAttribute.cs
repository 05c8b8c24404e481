/*
 * PowerShell argument validator for the monitor URL. It accepts only a localhost URI using http or
 * https that passes UrlValidator with fragments and query strings disallowed. Any other value
 * makes it throw PSArgumentOutOfRangeException.
 */
namespace Obrotro.StoreFront.WindowsServices.ServiceMonitor
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.Model;

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ServiceMonitorUrlValidatorAttribute : ValidateArgumentsAttribute
    {
        /// <summary>Validates the specified arguments.</summary>
        /// <param name="arguments">The arguments.</param>
        /// <param name="engineIntrinsics">Instance of the engine internals.</param>
        protected override void Validate(object arguments, EngineIntrinsics engineIntrinsics)
        {
            // The hard cast throws InvalidCastException for any argument that is not a Uri.
            var uri = (Uri)arguments;

            var validator = new UrlValidator { AllowFragment = false, AllowedSchemes = new[] { "http", "https" }, AllowQueryString = false };

            if (!"localhost".Equals(uri.Host, StringComparison.OrdinalIgnoreCase) || validator.Validate(uri.AbsoluteUri) != UrlValidatorResultCode.Ok || string.IsNullOrEmpty(uri.AbsolutePath))
            {
                throw new PSArgumentOutOfRangeException("Service url must indicate a 'localhost' address with at least one path component, no user, query string or fragment specifier");
            }
        }
    }
}
