using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFrontConfiguration
{
    /// <summary>
    ///     Helper methods for common tasks when working with <see cref="ICloudCustomer" />s
    /// </summary>
    public static class CloudCustomerUtilities
    {
        private const string CustomerPlaceholder = "[customer]";
        private const string ServicePlaceholder = "[service]";

        /// <summary>
        ///     Create a location URL to contact the requested cloud service from a <paramref name="cloudCustomer" /> configured
        ///     without a cloud customer ID
        /// </summary>
        /// <param name="cloudCustomer">Cloud customer containing the service templates</param>
        /// <param name="serviceName">Name of service being contacted. This can be anything, and is not verified</param>
        /// <returns>String formatted to contact serviceName</returns>
        public static string CreateServiceLocationUrlWithoutCustomer(
            this ICloudCustomer cloudCustomer,
            string serviceName)
        {
            return cloudCustomer.SubsituteServicePlaceholderInTemplateUrl(serviceName)
                .Replace("/" + CustomerPlaceholder, string.Empty); //Remove the extra / if we're using only one tenant
        }

        /// <summary>
        ///     Create a location URL to contact the requested cloud service from a <paramref name="cloudCustomer" />
        /// </summary>
        /// <param name="cloudCustomer">Cloud customer containing the service templates</param>
        /// <param name="serviceName">Name of service being contacted. This can be anything, and is not verified</param>
        /// <returns>String formatted to contact serviceName</returns>
        public static string CreateServiceLocationUrl(this ICloudCustomer cloudCustomer, string serviceName)
        {
            // A null, empty or whitespace-only id is rejected. The exception names cloudCustomer
            // because the id is a member of it.
            if (string.IsNullOrEmpty((cloudCustomer.ObrotroCloudCustomerId ?? string.Empty).Trim()))
            {
                throw new ArgumentException(@"ObrotroCloudCustomerId in cloudCustomer is empty", "cloudCustomer");
            }

            return cloudCustomer.SubsituteServicePlaceholderInTemplateUrl(serviceName)
                .Replace(CustomerPlaceholder, cloudCustomer.ObrotroCloudCustomerId);
        }

        /// <summary>
        ///     Replaces the service placeholder in <paramref name="cloudCustomer" /> ServiceTemplateUri with serviceName
        /// </summary>
        /// <param name="cloudCustomer">Cloud customer containing the service templates</param>
        /// <param name="serviceName">Name of service being contacted. This can be anything, and is not verified</param>
        /// <returns>String formatted to contact serviceName</returns>
        private static string SubsituteServicePlaceholderInTemplateUrl(
            this ICloudCustomer cloudCustomer,
            string serviceName)
        {
            // Blank names are rejected, but an accepted name is substituted untrimmed.
            if (string.IsNullOrEmpty((serviceName ?? string.Empty).Trim()))
            {
                throw new ArgumentException("serviceName is empty", "serviceName");
            }

            // string.Replace matches ordinally and is case-sensitive, so "[Service]" is left as it
            // is.
            return cloudCustomer.ServiceTemplateUri.Replace(ServicePlaceholder, serviceName);
        }
    }
}
